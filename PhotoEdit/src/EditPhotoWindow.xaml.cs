/*
 * Lets the user move, zoom and rotate a photo under a fixed crop frame, then either preview the
 * framed result or write the settings back into the photo's PhotoState. When the window loads,
 * Init sizes the mask and frame from StatePhotoRuly, takes the RotateTransform from the canvas,
 * loads the image and restores the last saved state. Turn buttons, the slider and the rotation
 * storyboard all lead into ArrangeSliderControl and ArrangeImageControl, which size the image
 * through AdjustImageControlSize and place it on the canvas. Three fields carry state between
 * handlers: radiobtncheckSign marks preview mode, rotateOpra tells the storyboard's Completed
 * handler which layout to run next, and bSilderChangebyUser stops slider changes made in code from
 * re-running layout. GetCropStatebyUser reads the on-screen geometry back into the PhotoState, and
 * OK_Click calls it before asking the photo to crop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// EditPhotoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditPhotoWindow : AnimationWindow
    {
        #region CONST

        /// <summary>
        /// Set just before each StartRotateStoryBoard call, so CanvasSb_Completed knows why the
        /// turn ran. RotateBtn means a turn button was used and the slider and image need a new
        /// layout. SecondLoad means a saved angle is being restored and no follow-up is needed.
        /// BlankSpace means the image is being turned back to 0 before the preview layout.
        /// </summary>
        private enum RotatebyOper{ RotateBtn,SecondLoad,BlankSpace};
        #endregion

        #region 成员变量

        /// <summary>
        /// True while the window shows the preview. Save_Click and Cut_Click use it to ignore
        /// repeated clicks. GetCropStatebyUser uses it to choose between storing the raw geometry
        /// and storing clamped settings.
        /// </summary>
        public bool radiobtncheckSign = false;
        /// <summary>
        /// The constructor replaces this initial instance with the photo passed in. The window
        /// reads its CropPhotoState on every layout pass and writes it back in GetCropStatebyUser.
        /// </summary>
        private CropPhoto m_currentCropPhoto = new CropPhoto();
        /// <summary>
        /// The canvas's RenderTransform group, set by Init. The code expects a ScaleTransform at
        /// index 0 and a RotateTransform at index 1, the same indexes the storyboard property paths
        /// use.
        /// </summary>
        private TransformGroup m_Canvastransgrop;
        /// <summary>
        /// Same instance as EditCanvasControl.m_RotateTransform, so the storyboard's animated Angle
        /// is what the turn buttons, BarSlide layout and Save_Click read. It stays null until Init
        /// has run.
        /// </summary>
        private RotateTransform m_CanvasrotateTranform;
        private RotatebyOper rotateOpra;
        /// <summary>
        /// Cleared by ArrangeSliderControl while it sets slider values in code, so
        /// slider_ValueChanged skips its BarSlide layout for those changes. It is set back to true
        /// in that method's finally block and again in the handler.
        /// </summary>
        private bool bSilderChangebyUser = true;

        #endregion

        #region 构造函数

        //根据传入的照片对象，初始化窗口
        public EditPhotoWindow(CropPhoto croppedPhoto)
        {
            // Only builds the XAML and stores the photo here. Sizing and loading wait for the
            // Loaded handlers, because they read ActualWidth and ActualHeight, which have no
            // values before layout.
            InitializeComponent();
            m_currentCropPhoto = croppedPhoto;
        }

        #endregion

        #region 事件处理

        // OK 按钮的处理
         private void OK_Click(object sender, RoutedEventArgs e)
         {
            // 应用裁剪设置
             GetCropStatebyUser(m_currentCropPhoto.CropPhotoState, true);

             // 开始裁剪
             this.m_currentCropPhoto.CropbyUser(this.m_currentCropPhoto.CropPhotoState);

             // 关闭窗口
             this.IsOKButtonProperty = true;
             // Before this point GetCropStatebyUser was called with true. In preview mode that
             // marks the state CutCommited; otherwise the clamped settings are stored as
             // SettingbyUser. CropbyUser then ran on that state. The OK flag is set before the
             // hide animation starts.
             this.HideWindowAnimation();
        }

        //取消按钮处理
        private void Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Differs from OK only in the flag: no crop runs and no state is collected here.
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        // 关闭按钮处理
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Same handling as Cancel, so closing the window counts as not confirming.
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        //保存按钮处理
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            //如果预览已经在状态，不做处理
            if (radiobtncheckSign)
                return;

            // UI 禁用
            EditSliderControl.IsEnabled = false;
            // Turning is locked while the preview is shown, matching the locked slider and
            // dragging.
            turnLeft.IsEnabled = false;
            turnRight.IsEnabled = false;
            // Stops the image from being dragged inside the canvas while the preview is shown.
            this.EditCanvasControl.AllowDragging = false;

            // 设置保存状态
            radiobtncheckSign = true;
            // Called after radiobtncheckSign is set, so it takes the preview branch. That branch
            // stores the raw geometry and, with false, leaves CroppedState unchanged. It must run
            // before the turn back below, so the stored RotateAngle is the user's angle and not 0.
            GetCropStatebyUser(m_currentCropPhoto.CropPhotoState, false);

            // 图像转回原始状态(起始角度为0)
            if ((this.m_CanvasrotateTranform != null) && (this.m_CanvasrotateTranform.Angle != 0))
            {
                // If the image is turned, it is animated back by the negative of its angle; for
                // example 90 goes to 0 with StartRotateStoryBoard(-90). The BlankSpace tag makes
                // CanvasSb_Completed run the CutNull layout once the turn ends. The early return
                // keeps the preview from being laid out while the image is still turned.
                rotateOpra=RotatebyOper.BlankSpace;
                StartRotateStoryBoard(-m_CanvasrotateTranform.Angle);
                return;
            }

            //如果之前不需要转回原始状态,根据为保存状态的照片参数进行画图
            ArrangeImageControl(OperateType.CutNull);
        }

        //剪裁按钮处理
        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            //如果还不是保存状态,不做处理
            if (!radiobtncheckSign)
                return;

            // UI 启用
            EditSliderControl.IsEnabled = true;
            // Turning is unlocked again when leaving the preview. RefreshWindowArrangebylastState
            // below may still lock the slider if the photo lacks enough pixels.
            turnLeft.IsEnabled = true;
            turnRight.IsEnabled = true;
            // Lets the user drag the image again to reposition it under the frame.
            this.EditCanvasControl.AllowDragging = true;

            // 按照保存前的设置显示图像
            RefreshWindowArrangebylastState(true);

            // 设置窗口的显示状态
            radiobtncheckSign = false;
        }
        //左旋转处理
        private void TurnLeftBtn_click(object sender, RoutedEventArgs e)
        {
            //非90度的倍数不作处理
            if (m_CanvasrotateTranform.Angle % 90 != 0)
                return;

            // The multiple-of-90 check above ignores a click made while a turn is still animating,
            // when the angle sits between quarter turns. A negative angle is counter-clockwise for
            // a WPF RotateTransform.
            rotateOpra = RotatebyOper.RotateBtn;
            StartRotateStoryBoard(-90);
        }
        //右旋转处理
        private void TurnRightBtn_click(object sender, RoutedEventArgs e)
         {
             //非90度的倍数不作处理
             if (m_CanvasrotateTranform.Angle % 90 != 0)
                 return;
             // Same guard as the left turn. A positive 90 turns the canvas clockwise.
             rotateOpra = RotatebyOper.RotateBtn;
             StartRotateStoryBoard(90);
         }

        //窗体加载时处理
        private void EditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Init needs laid-out sizes, which is why it runs on Loaded. Any exception is logged
            // and the window closes, so no half-initialized editor is left open.
            try
            {
                Init();
            }
            catch(Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                // 初始化失败时关闭窗口
                this.Close();
            }
        }

        #endregion

        #region  成员函数

        /// <summary>
        /// 初始化图片
        /// </summary>
        private void SetImageSource()
        {
            //加载图片
            BitmapImage img = new BitmapImage();
            // Loaded at once from OriPhotoPath so its pixel size can be compared with the 750
            // limit below.
            img.BeginInit();
            img.UriSource = new Uri(this.m_currentCropPhoto.OriPhotoPath);
            img.EndInit();
            // For a net album photo whose local file is under 750 px on both sides but whose
            // OriSize exceeds 750 on either side, a larger copy is sought. For example, a 600x400
            // local file with an OriSize of 2000x1333 enters this branch.
            if (m_currentCropPhoto.OriAlbumType==AlbumType.NetAlbum && img.PixelWidth < 750 && img.PixelHeight < 750)
            { 
                if( (m_currentCropPhoto.OriSize.Width > 750) || (m_currentCropPhoto.OriSize.Height > 750 ))
                {
                    // A cached MF file recorded in the album data is used directly when its
                    // attribute is present, and no download starts.
                    string photoMcachePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(this.m_currentCropPhoto.oriPhotoNetId, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
                    if (!string.IsNullOrEmpty(photoMcachePath))
                    {
                        this.AddImageSource(photoMcachePath);
                        return;
                    }
                    
                    // Otherwise the MF URL is downloaded in the background into the user cache
                    // folder. The DownLoadFinished and DownLoadError callbacks replace the image
                    // source when it ends.
                    string photoMfurl= NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(this.m_currentCropPhoto.oriPhotoNetId, XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute);
                    string cropCacheFolder = string.Empty;
                    cropCacheFolder = CommunicationUtil.GetUserCacheFolder();
                    string saveFielName = "";
                    long albumId = NetAlbumDataOperations.GetAlbumIDFromPhotoID(m_currentCropPhoto.oriPhotoNetId);
                    NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(photoMfurl, OperationType.PointMF , albumId, m_currentCropPhoto.oriPhotoNetId, cropCacheFolder,saveFielName, DownLoadFinished, DownLoadError);
                    // While the download runs, the small local original is shown so the editor is
                    // usable at once.
                    this.AddImageSource(m_currentCropPhoto.OriPhotoPath);
                    return;
                }
            }
            //写入到控件当中
            PART_EditImageControl.Source = img;
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        private void AddImageSource(string path)
        {
            // The image is built and assigned inside a delegate passed to Invoke_s with the
            // application dispatcher at Normal priority. The download callbacks set the image
            // through this same path.
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
               new ThreadStart(delegate()
               {
                    //加载图片
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = new Uri(path);
                    img.EndInit();

                    //写入到控件当中
                    PART_EditImageControl.Source = img;
               }));            
        }

        /// <summary>
        /// If the download fails, the window keeps showing the local original.
        /// </summary>
        private void DownLoadError(DelegateBasePostArgs cropDownloadPostArgs)
        {
            this.AddImageSource(this.m_currentCropPhoto.OriPhotoPath);
        }

        /// <summary>
        /// Only a CropDownloadArgs carries the downloaded file path. Any other args type leaves the
        /// current image in place.
        /// </summary>
        private void DownLoadFinished(DelegateBasePostArgs cropDownloadPostArgs)
        {

            if (cropDownloadPostArgs is CropDownloadArgs)
            {
                this.AddImageSource( ( cropDownloadPostArgs as CropDownloadArgs).m_CropDownloadPath);
            }
        }
        /// <summary>
        /// 窗口的初始处理
        /// </summary>
        private void Init()
        {
            double height=this.m_currentCropPhoto.CropPhotoImage.Height;
            double width = this.m_currentCropPhoto.CropPhotoImage.Width;
            double recRatio = width / height;

            //设置裁剪图片的遮罩及前景图片的大小
            double borderwidth = (imageGrid.Width - m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width) / 2;
            // Each border is half of the space imageGrid leaves around the frame, so the mask
            // covers everything outside a centered frame. For example, a 600x400 grid and a
            // 400x300 frame give borders of 100 left and right and 50 top and bottom.
            double borderheight = (imageGrid.Height - m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height) / 2;
            this.Mask.BorderThickness = new Thickness(borderwidth, borderheight, borderwidth, borderheight);
            this.EditRectangle.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
            this.EditRectangle.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
            // The canvas gets the same StatePhotoRuly as the frame.
            EditCanvasControl.m_photoRuly = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly;

            //在canvas 中获取旋转参数
            this.m_Canvastransgrop = this.EditCanvasControl.RenderTransform as TransformGroup;
            // The rotate child is taken from index 1 of the canvas's TransformGroup and shared
            // with this window, so both read the angle the storyboard animates.
            this.EditCanvasControl.m_RotateTransform= this.m_Canvastransgrop.Children[1] as RotateTransform;
            this.m_CanvasrotateTranform = this.EditCanvasControl.m_RotateTransform;
            // A photo without an original path closes the window before any image load is tried.
            if (this.m_currentCropPhoto.OriPhotoPath == null)
            {
                this.Close();
                return;
            }

            SetImageSource();

            // False marks this as the first arrangement on opening, not a return from the preview.
            RefreshWindowArrangebylastState(false);
        }

        /// <summary>
        /// 开始旋转的动画过程
        /// </summary>
        public void StartRotateStoryBoard(double angle)
        {
            // Angle and both scale axes animate over the same 0.2 seconds as the storyboard.
            Duration duration = new Duration(TimeSpan.FromSeconds(.2));
            DoubleAnimation angleAnimation = new DoubleAnimation();
            DoubleAnimation scaleX = new DoubleAnimation();
            DoubleAnimation scaleY = new DoubleAnimation();
            angleAnimation.Duration = duration;
            scaleX.Duration = duration;
            scaleY.Duration = duration;

            Storyboard CanvasSb = new Storyboard();
            CanvasSb.Duration = duration;

            // The Completed handler reads rotateOpra. Callers set that field before calling this
            // method.
            CanvasSb.Completed += new EventHandler(this.CanvasSb_Completed);
            CanvasSb.Children.Add(angleAnimation);
            CanvasSb.Children.Add(scaleX);
            CanvasSb.Children.Add(scaleY);

            // The targets are set by name and Begin is called with this window, so the canvas's
            // name is resolved in the window's namescope. Begin's second argument, true, makes the
            // storyboard controllable.
            Storyboard.SetTargetName(angleAnimation, this.EditCanvasControl.Name);
            Storyboard.SetTargetName(scaleX, EditCanvasControl.Name);
            Storyboard.SetTargetName(scaleY, EditCanvasControl.Name);
            // Index 1 of the canvas TransformGroup must be the RotateTransform and index 0 the
            // ScaleTransform, or these paths fail to resolve.
            Storyboard.SetTargetProperty(angleAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));
            Storyboard.SetTargetProperty(scaleX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));
            Storyboard.SetTargetProperty(scaleY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));

            // With no rotate transform nothing starts, so Completed never fires and the follow-up
            // layout does not run.
            if (this.m_CanvasrotateTranform != null)
            {
                // The animation runs from the current angle, cut to an int, to that angle plus the
                // change. For example, 270 with +90 animates 270 to 360.
                angleAnimation.From = (int)(0 + this.m_CanvasrotateTranform.Angle);
                angleAnimation.To = (int)(angle + this.m_CanvasrotateTranform.Angle);
                // Once the start reaches 360 it wraps back; for example, 360 with +90 becomes 0 to
                // 90. Because each turn starts from a multiple of 90 and wraps here, the angle
                // stays within -360 to 360.
                if (angleAnimation.From >= 360 && angleAnimation.From != null)
                {
                    angleAnimation.From = (int)angleAnimation.From % 360;
                    angleAnimation.To = angleAnimation.From + angle;
                }
                // The same wrap for left turns: -360 with -90 becomes 0 to -90.
                if (angleAnimation.From <= -360 && angleAnimation.From != null)
                {
                    angleAnimation.From = (int)angleAnimation.From % -360;
                    angleAnimation.To = angleAnimation.From + angle;
                }
                // During each turn the canvas shrinks to half size and grows back, giving a zoom
                // effect alongside the turn.
                scaleX.From = .5;
                scaleY.From = .5;
                scaleY.To = 1;
                scaleX.To = 1;
                CanvasSb.Begin(this, true);
            }
        }

        /// <summary>
        /// 旋转动画结束后处理
        /// </summary>
        private void CanvasSb_Completed(object sender, EventArgs e)
        {
            // RotateBtn sets the slider before the image because ArrangeImageControl(Rotate) reads
            // the slider value. SecondLoad needs nothing, since RefreshWindowArrangebylastState
            // lays out right after it starts the turn.
            switch (rotateOpra)
            {
                case RotatebyOper.RotateBtn://左旋或右旋
                       ArrangeSliderControl(OperateType.Rotate, 0);
                       ArrangeImageControl(OperateType.Rotate);
                    break;
                case RotatebyOper.BlankSpace:
                       this.ArrangeImageControl(OperateType.CutNull);
                    break;
                default:
                    break;
            }
          
        }
            
        /// <summary>
        /// slider 拖动时改变图像大小
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {               
           // The null check covers ValueChanged firing before the named Image control is
           // connected. The flag check skips changes made by ArrangeSliderControl.
           if ((PART_EditImageControl != null) && bSilderChangebyUser==true)
           {
               ArrangeImageControl(OperateType.BarSlide);
           }
           // Cleared again so the next change made by the user is handled.
           bSilderChangebyUser = true;
        }

        /// <summary>
        /// 窗口出现时根据保存的上一次的状态进行设置
        /// </summary>
        /// <param name="isbyCutClick">是否是按下了剪裁按钮触发的设置</param>
        private void RefreshWindowArrangebylastState(bool isbyCutClick)
        {
            //如果比最小分辨率小，不能裁剪
            if (this.m_currentCropPhoto.IsNeedPixelEnoughTip)
            {
                // A photo below the minimum pixel size keeps the slider locked in every branch
                // below.
                this.EditSliderControl.IsEnabled = false;                
            }

            //如果不是按下剪裁按钮
            if (isbyCutClick == false)
            {
                //如果上一综照片状态为裁剪过,显示裁剪过的预览
                if (this.m_currentCropPhoto.CropPhotoState.CroppedState == CropType.CutCommited)
                {
                    // Reopening a photo whose preview was committed shows the fitted preview,
                    // checks Save and locks all editing. The window opens in the same mode it was
                    // closed in.
                    ArrangeSliderControl(OperateType.FirfstLoad, 0);
                    ArrangeImageControl(OperateType.CutNull);
                    
                    Save.IsChecked = true;
                    radiobtncheckSign = true;
                    EditSliderControl.IsEnabled = false;
                    turnLeft.IsEnabled = false;
                    turnRight.IsEnabled = false;
                    this.EditCanvasControl.AllowDragging = false;
                    return;
                }
                //如果之前已经设置过照片,只进行初步排版
                if (this.m_currentCropPhoto.CropPhotoState.CroppedState == CropType.SettingCommited)
                {
                    // For SettingCommited the default centered layout is used, and the saved
                    // angle, zoom and position are not restored.
                    ArrangeSliderControl(OperateType.FirfstLoad, 0);
                    ArrangeImageControl(OperateType.FirfstLoad);
                    return;
                }
            }
            else
            {//按下剪裁按钮时
                //如果上一综照片状态为裁剪过,按初始状态排版
                if (this.m_currentCropPhoto.CropPhotoState.CroppedState == CropType.CutCommited)
                {
                    // Leaving a preview that was committed in an earlier session returns to the
                    // default layout, because that state holds the preview geometry.
                    ArrangeSliderControl(OperateType.FirfstLoad, 0);
                    ArrangeImageControl(OperateType.FirfstLoad);
                    return;
                }
                 
             }


            //如果之前有旋转,还原成之前保留的状态
            if (this.m_currentCropPhoto.CropPhotoState.RotateAngle % 360 != 0)
            {
                // Any other case, including leaving a preview made in this session, restores the
                // saved angle from the current angle, which is 0 at that point. A saved angle of
                // 360 or -360 counts as unturned. The SecondLoad tag makes the Completed handler
                // do nothing, so the layout below is the only one.
                rotateOpra = RotatebyOper.SecondLoad;
                StartRotateStoryBoard(this.m_currentCropPhoto.CropPhotoState.RotateAngle);
            }

            //控制图片的显示
            ArrangeSliderControl(OperateType.SecondLoad,(m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle)*100);
            // SecondLoad scales the fill size by the saved ratio and places the image at the saved
            // canvas position.
            ArrangeImageControl(OperateType.SecondLoad);
        }

        /// <summary>
        /// 按照用户的状态设置本张照片的设置
        /// </summary>
        /// <param name="state">要保存的状态</param>
        /// <param name="isbyOKBtn">裁剪是否是OK类型，不加则是保存类型</param>
        private void GetCropStatebyUser(PhotoState state,bool isbyOKBtn)
        {
            // Builds the geometry from the live transform and layout and stores it in state. The
            // preview branch stores it unchanged; the settings branch first pulls the frame corner
            // back inside the photo.
            double canvasleft=0, canvastop=0, canvasWidth=0, canvasHeight=0;

            TransformGroup transgrop = this.EditCanvasControl.RenderTransform as TransformGroup;
            // Read fresh from the canvas. Ratio below is original pixels per displayed unit; for
            // example, a 3000-wide photo shown 600 wide gives 5.
            RotateTransform rotateTransform = transgrop.Children[1] as RotateTransform;

            //获得此时控件位置与之前图片位置的比例关系
            double ratio = m_currentCropPhoto.OriSize.Width / PART_EditImageControl.ActualWidth;

            //获得此时控件相对Canvas的坐标
            Size imageSize = new Size(PART_EditImageControl.ActualWidth, PART_EditImageControl.ActualHeight);

            //获得此时框选区域相对图片坐标
              switch ((int)rotateTransform.Angle % 360)
            {
                // Unturned, the frame's top-left corner is mapped and its size converted to
                // original pixels.
                case 0:
                case 360:
                case -360:
                    canvasleft = 0;
                    canvastop = 0;
                    canvasWidth = EditRectangle.ActualWidth * ratio;
                    canvasHeight = EditRectangle.ActualHeight * ratio;
                    break;
                // At 90 degrees the frame's top-right corner is mapped instead and width and
                // height swap, since the frame's on-screen width runs along the image's height.
                case 90:
                case -270:
                    canvasleft = EditRectangle.ActualWidth;
                    canvastop = 0;
                    canvasWidth = EditRectangle.ActualHeight * ratio;
                    canvasHeight = EditRectangle.ActualWidth * ratio;
                    break;
                // At -90 or 270 the frame's bottom-left corner is used and the dimensions swap as
                // for 90.
                case -90:
                case 270:
                    canvasleft = 0;
                    canvastop = EditRectangle.ActualHeight;
                    canvasWidth = EditRectangle.ActualHeight * ratio;
                    canvasHeight = EditRectangle.ActualWidth * ratio;
                      break;
                // At 180 the frame's bottom-right corner is used and the dimensions keep their
                // order.
                case 180:
                case -180:
                    canvasleft = EditRectangle.ActualWidth;
                    canvastop = EditRectangle.ActualHeight;
                    canvasWidth = EditRectangle.ActualWidth * ratio;
                    canvasHeight = EditRectangle.ActualHeight * ratio;
                      break;
                // An angle that is not a quarter turn, such as one read mid-animation, keeps the
                // zero corner and size.
                default:
                    break;
            }

           //获得此时框选区域相对图片坐标
            Point EditRectPoint = EditRectangle.TranslatePoint(new Point(canvasleft, canvastop), PART_EditImageControl);
            // The image origin expressed in frame coordinates, stored so the relative position can
            // be kept.
            Point ImagePoint = PART_EditImageControl.TranslatePoint(new Point(0,0), EditRectangle);

            //获得编辑框相对于CANVAS的坐标
           double editLeft= Canvas.GetLeft(PART_EditImageControl);
           double editTop = Canvas.GetTop(PART_EditImageControl);

            // 将变化保存到状态中
            //判断控件上是否有Check标意，如果有说明是保存操作
            if (radiobtncheckSign)
            {
                // Preview branch: the geometry is stored as it is, with no clamping. CroppedState
                // becomes CutCommited only when called from OK, so Save_Click leaves it unchanged.
                state.RotateAngle = rotateTransform.Angle;
                state.RatiobyImageandRectangle = (EditSliderControl.Value / 100);
                state.RecralativetoImageX = EditRectPoint.X;
                state.RecralativetoImageY = EditRectPoint.Y;
                state.ImageralativetoRecX = ImagePoint.X;
                state.ImageralativetoRecY = ImagePoint.Y;
                state.RelativewithCanvasRect = new Rect(editLeft, editTop, imageSize.Width, imageSize.Height);
                if (isbyOKBtn==true)
                    state.CroppedState = CropType.CutCommited;
                return;
            }

            //如果选择区域出了图片的范围，把位置往里移
            if (EditRectPoint.X < 0)
                EditRectPoint.X = 0;
            if (EditRectPoint.Y < 0)
                EditRectPoint.Y = 0;

            //判断是否超过了大小
            //在分辨率相同时 会出现canvasWidth canvasHeight实际比imge.pixel大 一点的现象(eg xy 都 == 0,canvasWidth比image大了0.1）
            //此时对canvasWidth,canvasWidth节制
            try
            {
                    // Width and height in original pixels are trimmed so that corner plus size
                    // fits OriSize. For example, OriSize width 3000, X 100 and ratio 5 with width
                    // 2500.1 becomes 2500.
                    if (EditRectPoint.X * ratio + canvasWidth > m_currentCropPhoto.OriSize.Width)
                    canvasWidth = m_currentCropPhoto.OriSize.Width-EditRectPoint.X * ratio;
                    if (EditRectPoint.Y * ratio + canvasHeight > m_currentCropPhoto.OriSize.Height)
                    canvasHeight = m_currentCropPhoto.OriSize.Height - EditRectPoint.Y * ratio;
                // 将变化保存到状态中
                state.RecralativetoImageX = EditRectPoint.X;
                state.RecralativetoImageY = EditRectPoint.Y;
                state.ImageralativetoRecX = ImagePoint.X;
                state.ImageralativetoRecY = ImagePoint.Y;
                state.RelativewithCanvasRect = new Rect(editLeft, editTop, imageSize.Width, imageSize.Height);
                state.RotateAngle = rotateTransform.Angle;
                state.RatiobyImageandRectangle = EditSliderControl.Value / 100;
                // Marks the stored values as user settings, which RefreshWindowArrangebylastState
                // handles through its general restore path.
                state.CroppedState = CropType.SettingbyUser;
            }
            catch (Exception ex)
            {
                // On failure the corner, the size in original pixels and the ratio are logged, and
                // state keeps whatever was written before the exception.
                string error = string.Format("editPhoto ok_click error:{0}，X:{1},Y:{2},WIDTH:{3},Height:{4},img.PixelWidth / ima.ActualWidth:{5}", ex.Message, (int)EditRectPoint.X * ratio, (int)(EditRectPoint.Y * ratio),(int)canvasWidth ,(int)canvasHeight,ratio);
                PhoebeGlobalTrace.WriteMsgLog(error, true);
            }
        }
        
        /// <summary>
        /// 保存裁剪后的照片
        /// </summary>
        /// <param name="filePath">保存路径</param>
        /// <param name="cBitMap">bitmapsource</param>
        /// <returns></returns>
        private bool SaveCropedFile(String filePath, BitmapSource cBitMap)
        {
            // Encodes the bitmap as a single JPEG frame at quality 85. FileMode.Create replaces
            // any existing file. Returns true on success; on failure it logs and returns false.
            try
            {
                JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                {
                    jpegEncoder.Frames.Add(BitmapFrame.Create(cBitMap));
                    jpegEncoder.QualityLevel = 85;
                    jpegEncoder.Save(fs);
                }
                return true;

            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                return false;
            }
        }
       
        /// <summary>
        /// 根据传入的状态设置滑动条
        ///  </summary>
        /// <param name="operatetype">照片操作类型</param>
        /// <param name="value">要设置的值（相对照片）</param>
        public void ArrangeSliderControl(OperateType operatetype, double value)
        {
            // Sets the slider range and value for the operation. The value is a percentage of the
            // fill size given by AdjustImageControlSize(false).
            try
            {
                //一定要在改变slider值之前调用这个函数！因为后面要改变
                bSilderChangebyUser = false;
                // The fill size at 100 percent, used below to work out how far the slider must go
                // to cover the frame.
                Size Rectsize = AdjustImageControlSize(false);
                double maxRatio = 0;

                //图片小于要求的分辨率时单独处理
                if ((m_currentCropPhoto.OriSize.Height < m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight) || (m_currentCropPhoto.OriSize.Width < m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth))
                {
                    // The photo has fewer pixels than StatePhotoRuly requires on at least one
                    // side, so zoom is locked.
                    switch (operatetype)
                    {
                        //根据之前保存的设置初始化滑动条
                        case OperateType.SecondLoad:
                            {
                                //图片小于分辨率时
                                EditSliderControl.IsEnabled = false;
                                // Minimum, value and maximum are all set to the saved percentage,
                                // pinning the slider there.
                                EditSliderControl.Minimum = value;
                                EditSliderControl.Value = value;
                                EditSliderControl.Maximum = value;
                                return;
                            }
                    }
                    
                    //其它情况，一切按图片原始大小处理
                    EditSliderControl.IsEnabled = false;
                    // Otherwise the slider is pinned at 100 percent.
                    EditSliderControl.Minimum = 100;
                    EditSliderControl.Value = 100;
                    EditSliderControl.Maximum = 100;
                    // After a turn, a fill-sized image may no longer cover the frame. The maximum
                    // and value are raised so it does; for example, a displayed height of 300
                    // under a 400-wide frame gives 133.33.
                    if (operatetype==OperateType.Rotate)                    
                    {                        
                        Size dpsize=new Size(PART_EditImageControl.ActualWidth,PART_EditImageControl.ActualHeight);
                        if (dpsize.Height < EditRectangle.Width)
                        {
                            this.EditSliderControl.Maximum = this.EditRectangle.Width / dpsize.Height*100;
                            EditSliderControl.Value = this.EditRectangle.Width / dpsize.Height*100;
                        }
                        else if (dpsize.Width < EditRectangle.Height)
                        {
                            EditSliderControl.Maximum = this.EditRectangle.Height / dpsize.Width*100;
                            EditSliderControl.Value = this.EditRectangle.Height / dpsize.Width*100;
                        }
                        else
                            {
                            EditSliderControl.Maximum = 100;
                            EditSliderControl.Value = 100;
                        }
                    }
                    return;                   
                }

                switch (operatetype)
                {

                        //根据之前保存的设置初始化滑动条
                    case OperateType.SecondLoad:
                        {
                            EditSliderControl.Value = value;
                            EditSliderControl.Minimum = 100;
                            // Zoom is capped at the smaller of OriSize over pixel size on the two
                            // axes. For example, 3000x2000 against 1200x1000 gives 2.5 and 2.0, so
                            // the cap is 200.
                            maxRatio = m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight < m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth ? m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight * 100 : m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth * 100;
                            EditSliderControl.Maximum = maxRatio;
                            return;
                        }
                    case OperateType.FirfstLoad:
                        {
                            //设置滑动条最大和最小值
                            EditSliderControl.Minimum = 100;
                            EditSliderControl.Value = 100;
                            // On first load the slider starts at 100 percent, the fill size, with
                            // the same cap as SecondLoad.
                            maxRatio = m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight < m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth ? m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight * 100 : m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth * 100;
                            EditSliderControl.Maximum = maxRatio;
                            break;
                        }
                    //旋转后控件的最大最小值改变
                    case OperateType.Rotate:
                        {
                            // The slider is raised so the turned image still covers the frame. The
                            // 0.1 allowance keeps rounding in ActualWidth from starting a resize
                            // when the sizes are equal.
                            Size dpsize = new Size(PART_EditImageControl.ActualWidth, PART_EditImageControl.ActualHeight);
                            //   控件不按比例 即比率大（比小那边处理）     
                            if (dpsize.Height < EditRectangle.ActualWidth - 0.1 )
                            {
                                //   在拉大边界时 此时最大值要重新设置，否则还是原来的最大值maximum 
                                if (this.EditSliderControl.Maximum < this.EditRectangle.ActualWidth/ Rectsize.Height * 100)
                                    this.EditSliderControl.Maximum = this.EditRectangle.ActualWidth/ Rectsize.Height * 100;
                                EditSliderControl.Value = this.EditRectangle.ActualWidth / Rectsize.Height * 100;
                            }
                            else if (dpsize.Width < EditRectangle.ActualHeight - 0.1)
                            {
                                if (this.EditSliderControl.Maximum < this.EditRectangle.ActualHeight / Rectsize.Width * 100)
                                    this.EditSliderControl.Maximum = this.EditRectangle.ActualHeight / Rectsize.Width * 100;
                                EditSliderControl.Value = this.EditRectangle.ActualHeight / Rectsize.Width*100;
                            }
                            else
                            {
                                // When neither side falls short, a maximum above the frame-to-fill
                                // ratio is reset from OriSize and StatePhotoRuly pixel sizes.
                                if (this.EditSliderControl.Maximum > this.EditRectangle.ActualHeight / Rectsize.Width * 100)
                                {
                                    this.EditSliderControl.Maximum = m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight < m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth ? m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight * 100 : m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth * 100;
                                 }
                            }
                           break;
                        }
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
            finally
            {
                // 值未变时没有 ValueChanged 事件, 在此恢复用户拖动的标志
                bSilderChangebyUser = true;
            }
        }

        /// <summary>
        /// 根据传入的状态设置显示的图片和图片的位置
        /// </summary>
        /// <param name="operatetype">照片操作类型</param>
        public void ArrangeImageControl(OperateType operatetype )
        {
            // Sizes and places the Image on the canvas for the operation. Every branch starts from
            // the fill size, and every branch except CutNull ends with the shared Canvas.SetLeft
            // and SetTop calls.
            try
            {
                Size desiredSize = AdjustImageControlSize(false);
                //默认按窗口居中的坐标
                double left;
                double top;
                // These window-centered values are used only when the operation is none of the
                // branches below. SecondLoad uses the saved position and the others center on the
                // canvas.
                left = (this.Width - desiredSize.Width) / 2;
                top = (this.Height - desiredSize.Height) / 2;
                Rect selectrangeRect = new Rect();
                // Defaults to the required pixel size. Only the BarSlide branch overwrites and
                // uses it.
                selectrangeRect.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
                selectrangeRect.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth;
              if (operatetype == OperateType.CutNull)
                    {
                        //根据之前保存的图像参数进行旋转
                        Size previewsize = AdjustImageControlSize(true);
                        left = (this.EditCanvasControl.Width - previewsize.Width) / 2;
                        top = (this.EditCanvasControl.Height - previewsize.Height) / 2;
                        PART_EditImageControl.Measure(previewsize);
                        PART_EditImageControl.Arrange(new Rect(new Point(left, top), previewsize));
                        Canvas.SetLeft(PART_EditImageControl, left);
                        Canvas.SetTop(PART_EditImageControl, top);
                        return;
                    }
                    //根据width设置
                    if (operatetype == OperateType.FirfstLoad)
                    {
                        // First load centers the fill-sized image on the canvas using the measured
                        // DesiredSize.
                        PART_EditImageControl.Measure(desiredSize);
                        left = (this.EditCanvasControl.Width - PART_EditImageControl.DesiredSize.Width) / 2;
                        top = (this.EditCanvasControl.Height - PART_EditImageControl.DesiredSize.Height) / 2;
                        PART_EditImageControl.Arrange(new Rect(new Point(left, top), PART_EditImageControl.DesiredSize));
                    }
                    else if (operatetype == OperateType.SecondLoad)
                    {
                        //根据上一次预览的图片进行设置
                        desiredSize.Width = desiredSize.Width * (this.m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle);
                        desiredSize.Height = desiredSize.Height * (this.m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle);
                        left = this.m_currentCropPhoto.CropPhotoState.RelativewithCanvasRect.X;
                        top = this.m_currentCropPhoto.CropPhotoState.RelativewithCanvasRect.Y;
                        PART_EditImageControl.Measure(desiredSize);
                        PART_EditImageControl.Arrange(new Rect(new Point(left, top), PART_EditImageControl.DesiredSize));
                    }
                    //滑动条拖动事件
                    else if (operatetype == OperateType.BarSlide)
                    {
                        // The fill size is scaled by the slider percentage and then enlarged until
                        // it covers the frame, whose sides swap when the image is turned a
                        // quarter. For example, a 400x300 base at 100 percent against a frame seen
                        // as 300x400 becomes about 533x400.
                        desiredSize.Height = desiredSize.Height * EditSliderControl.Value / 100;
                        desiredSize.Width = desiredSize.Width * EditSliderControl.Value / 100;
                        // At 0 or 180 degrees the frame's sides are used in their own order; at 90
                        // or 270 they are swapped.
                        if (this.m_CanvasrotateTranform.Angle % 180 == 0)
                        {
                            selectrangeRect.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                            selectrangeRect.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                        }
                        else
                        {
                            selectrangeRect.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                            selectrangeRect.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                        }
                        // Each check keeps the aspect ratio while raising one side to the frame's
                        // size.
                        if (desiredSize.Height < selectrangeRect.Height)
                        {
                            desiredSize.Width = desiredSize.Width * (selectrangeRect.Height / desiredSize.Height);
                            desiredSize.Height = selectrangeRect.Height;
                        }
                        if (desiredSize.Width < selectrangeRect.Width)
                        {
                            desiredSize.Height = (desiredSize.Height * selectrangeRect.Width) / desiredSize.Width;
                            desiredSize.Width = selectrangeRect.Width;
                        }
                        PART_EditImageControl.Measure(desiredSize);
                        left = (this.EditCanvasControl.Width - PART_EditImageControl.DesiredSize.Width) / 2;
                        top = (this.EditCanvasControl.Height - PART_EditImageControl.DesiredSize.Height) / 2;
                        PART_EditImageControl.Arrange(new Rect(new Point(left, top), PART_EditImageControl.DesiredSize));
                    }
                    //旋转动画结束后
                    else if (operatetype == OperateType.Rotate)
                    {
                        // After a turn the fill size is scaled by the slider value set just before
                        // in CanvasSb_Completed, then centered on the canvas.
                        Size cropsize=new Size();
                        cropsize.Height = desiredSize.Height *  this.EditSliderControl.Value / 100;
                        cropsize.Width = desiredSize.Width * this.EditSliderControl.Value / 100;
                        PART_EditImageControl.Measure(cropsize);
                        left = (this.EditCanvasControl.Width - PART_EditImageControl.DesiredSize.Width) / 2;
                        top = (this.EditCanvasControl.Height - PART_EditImageControl.DesiredSize.Height) / 2;
                        PART_EditImageControl.Arrange(new Rect(new Point(left, top), PART_EditImageControl.DesiredSize));
                    }
                // The Canvas attached position keeps the image in place when the canvas next lays
                // out, after the manual Arrange above.
                Canvas.SetLeft(PART_EditImageControl, left);
                Canvas.SetTop(PART_EditImageControl, top);
            }
            catch (Exception ex)
            {
                // Layout errors are logged and the image stays where it was.
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
        }

        /// <summary>
        /// 调整Image控件的大小
        /// </summary>
        /// <returns>size</returns>
        private Size AdjustImageControlSize(bool isBlankSpace)
        {
            // Returns the on-screen size that either fills the frame (false) or fits inside it
            // (true), keeping the photo's aspect ratio. For example, a 400x300 frame and a
            // 3000x1500 photo give 600x300 to fill and 400x200 to fit.
            Size desiredSize = new Size();
            Size oriSize = m_currentCropPhoto.OriSize;
            double oriWidthbyHeight = oriSize.Width / m_currentCropPhoto.OriSize.Height;
            double currentRecWidtybyHeight = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
            // True when the photo is wider relative to its height than the frame, which decides
            // which side is matched to the frame.
            bool isImgcloserRec =currentRecWidtybyHeight<oriWidthbyHeight;
            if (isBlankSpace)
            {              
                    // To fit, a wider photo matches the frame width and a taller one matches the
                    // frame height, leaving blank space on the other axis.
                    if (isImgcloserRec)
                    {
                        desiredSize.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                        desiredSize.Height = desiredSize.Width / oriWidthbyHeight;
                    }
                    else
                    {
                        desiredSize.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                        desiredSize.Width = desiredSize.Height * oriWidthbyHeight;
                    }
            }
            else
            {
                // To fill, the choice is reversed, so the other side overflows the frame instead
                // of leaving blank space.
                if (isImgcloserRec)
                {
                    desiredSize.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                    desiredSize.Width = desiredSize.Height * oriWidthbyHeight;
                }
                else
                {
                    desiredSize.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                    desiredSize.Height = desiredSize.Width / oriWidthbyHeight;
                }
            }
            return desiredSize;
        }

        /// <summary>
        /// Runs the same Init with the same logging and closing as EditWindow_Loaded, so each of
        /// the two Loaded events repeats the whole setup.
        /// </summary>
        private void Mask_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Init();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                // 初始化失败时关闭窗口
                this.Close();
            }
        }
        #endregion
    }
}
