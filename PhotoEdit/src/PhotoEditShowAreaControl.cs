/*
 * Hosts the photo being edited: it loads a file into an image control on a scalable canvas,
 * applies one-key, rotate, advanced, resize and crop edits to the shown bitmap, and saves each
 * committed result as a new temporary file in an EditImgManager history. OnApplyTemplate looks up
 * the named parts and hooks the handlers, and Loaded then calls InitImage, which wipes and
 * recreates the temp directory, copies the source there and displays it. The edit handlers depend
 * on that directory, the manager and the parts already being set. Zoom is kept in step between the
 * canvas's CurrentScale and a slider split at its midpoint: the lower half covers 0 to 100 percent
 * and the upper half 100 to 1700 percent. Committed edits go through AfterEditImage, which enables
 * undo and disables redo in the toolbar, then re-fit the display and notify the status bar through
 * the UpdateImageInfo delegate.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;
    using System.Windows.Threading;


    using Com.Zenvalor.Phoebe.FManager;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;
    using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

    using Size = System.Windows.Size;
    using PixelFormat = System.Drawing.Imaging.PixelFormat;
    
    /// <summary>
    /// PhotoEdit Show AreaControl;
    /// </summary>
    public class PhotoEditShowAreaControl : PhotoControlBase, System.Windows.Markup.IComponentConnector {

        #region Private Member

        /// <summary>
        /// Photo Edit Show Area Control's Contents
        /// </summary>
        private const string m_xaml = "PhotoEditShowAreaRes.xaml";

        /// <summary>
        ///  Photo Edit Canvas
        /// </summary>
        private EditPhotoCanvas m_EditCanvas;

        /// <summary>
        ///  Photo edit show image
        /// </summary>
        private EditShowImage m_ShowEditImageControl;

        /// <summary>
        ///  Photo Edit image manager
        /// </summary>
        private EditImgManager m_editImageManager;

        /// <summary>
        ///  Progress tip area
        /// </summary>
        private DockPanel m_TipPanel;

        /// <summary>
        ///  Progress tip area
        /// </summary>
        private TextBlock m_TipTextBlock;

        /// <summary>
        ///  Original size button
        /// </summary>
        private Button m_OriSizeBtn;

        /// <summary>
        ///  Fit window button
        /// </summary>
        private Button m_FitWinBtn;

        /// <summary>
        /// PhotoEdit toolbar area control
        /// </summary>
        private PhotoEditToolBarAreaControl m_PhotoEditToolBarAreaControl;

        /// <summary>
        /// delegate for update Information of Image;
        /// </summary>
        private UpdateImageInfo m_UpdateImageInfoDelegate;

        /// <summary>
        /// the directory of temp save image
        /// </summary>
        private string m_sEditTempImageDir;

        /// <summary>
        /// scale slider
        /// </summary>
        private NESlider m_ScaleSlider;

        #endregion

        #region Public Members

        /// <summary>
        /// set bool property to determine whether current status isClip Photo
        /// </summary>
        public bool IsClipingPhoto
        {
            // Backed by IsClipingPhotoProperty, which defaults to false. While it is true,
            // mouse-wheel zoom, the original-size button and slider changes are ignored.
            // InitCropContentData and OnExitCropEffect do not set it.
            get { return (bool)GetValue(IsClipingPhotoProperty); }
            set { this.SetValue(IsClipingPhotoProperty, value); }
        }

        /// <summary>
        /// Identifies the IsClipingPhoto dependency property.
        /// </summary>
        public static readonly DependencyProperty IsClipingPhotoProperty =
            DependencyProperty.Register("IsClipingPhoto", typeof(bool),
            typeof(PhotoEditShowAreaControl), new PropertyMetadata(false));

        /// <summary>
        /// Get Current Show's edit photo's BitMap
        /// </summary>
        public System.Drawing.Bitmap GetShowBitMap()
        {
            // Returns null until OnApplyTemplate has found the PART_EditShowImage element.
            if (m_ShowEditImageControl != null)
            {
                return this.m_ShowEditImageControl.ShowBitMap;
            }
            return null;
        }

        /// <summary>
        /// Get Current Show's edit photo's ImageSource
        /// </summary>
        public System.Windows.Media.ImageSource GetShowImageSource()
        {
            // Follows the same null rule as GetShowBitMap.
            if (m_ShowEditImageControl != null)
            {
                return this.m_ShowEditImageControl.Source;
            }
            return null;
        }
        /// <summary>
        /// Update Image's Information delegate
        /// </summary>
        public UpdateImageInfo UpdateImageInfoDelegate
        {
            set
            {
                // UpdateImageInfo invokes this after a photo is loaded, resized or cropped, or
                // turned a quarter. It may be left null, and then nothing is notified.
                m_UpdateImageInfoDelegate = value;
            }
        }

        /// <summary>
        /// Photo Edit toolbar area control;
        /// </summary>
        public PhotoEditToolBarAreaControl PhotoEditToolBarAreaControl
        {
            set
            {
                // Must be set before any edit is committed, because AfterEditImage calls it
                // without a null check to switch the undo, redo and original-photo buttons.
                m_PhotoEditToolBarAreaControl = value;
            }
        }

        /// <summary>
        ///  get EditImgManager
        /// </summary>
        public EditImgManager EditImageManager
        {
            get
            {
                // Null until InitImage has copied and displayed a photo. InitImageFromPhoebeView
                // also sets it to null briefly.
                return m_editImageManager;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Construct.
        /// </summary>
        public PhotoEditShowAreaControl()
            : base(m_xaml)
        {
        }

        #region IComponentConnector Members

        /// <summary>
        /// The Connect.
        /// </summary>
        /// <param name="connectionId">connectionId.</param>
        /// <param name="target">target.</param>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            
        }

        #endregion

        /// <summary>
        /// override OnApplyTemplate function.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Parts are located by name in the loaded content, and a part that is not found leaves
            // its field null. TipPanel must exist, because TipTextBlock is looked up through it
            // without a check.
            m_ShowEditImageControl = this.FindName("PART_EditShowImage") as EditShowImage;
            m_EditCanvas = this.FindName("PART_EditPhotoCanvas") as EditPhotoCanvas;
            m_TipPanel = this.FindName("TipPanel") as DockPanel;
            m_TipTextBlock = m_TipPanel.FindName("TipTextBlock") as TextBlock;
            m_ScaleSlider = this.FindName("PART_ScaleSlideBar") as NESlider;
            m_FitWinBtn = this.FindName("FitWinButton") as Button;
            m_OriSizeBtn = this.FindName("OriSizeButton") as Button;
            // The zoom buttons are wired only when both of them were found.
            if (m_OriSizeBtn != null && m_FitWinBtn != null)
            {
                m_FitWinBtn.Click += new RoutedEventHandler(FitWinBtn_Click);
                m_OriSizeBtn.Click += new RoutedEventHandler(OriSizeBtn_Click);
            }
	        if (m_ScaleSlider != null)
	        {
		        m_ScaleSlider.ValueChanged +=new RoutedPropertyChangedEventHandler<double>(this.ScaleSlider_ValueChanged);
	        }

            // Preview wheel events zoom the photo. Loaded triggers InitImage, so the current photo
            // is loaded again each time the control is loaded.
            this.PreviewMouseWheel += new MouseWheelEventHandler(PhotoEditShowControl_PreviewMouseWheel);
            this.Loaded +=new RoutedEventHandler(OnLoaded);
            
        }

        /// <summary>
        /// function of OnLoaded handler;
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // OnRemoveControl clears m_contentLoaded again.
            m_contentLoaded = true;
            InitImage();
        }

        /// <summary>
        /// mouse wheel event handle;
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PhotoEditShowControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive wheel delta zooms in, and a zero or negative delta zooms out.
            this.ScalePhoto((e.Delta > 0));
        }

        /// <summary>
        /// Scale Photo to specified scale value
        /// </summary>
        /// <param name="ZoomIn">The zoom.</param>
        public void ScalePhoto(bool ZoomIn)
        { 
            // No zoom happens while IsClipingPhoto is true.
            if (IsClipingPhoto)
            {
                return;
            }
            // Each step multiplies or divides by a factor between 1.13 and 1.16, varied by a
            // Random seeded with the current second. For example, from 100 percent a zoom-in lands
            // between 113 and 116, and a zoom-out lands between about 86.2 and 88.5.
            Random r = new Random(System.DateTime.Now.Second);
            double zoomFactor = 1.16;
            double scale = 100;
            if(ZoomIn)
            {

                scale = m_EditCanvas.CurrentScale * ( zoomFactor - 0.03 * r.NextDouble());
                // The scale is clamped to MaxScale before the canvas scales. The bool passed to
                // the canvas gives the direction of the zoom.
                if (scale >= EditPhotoCanvas.MaxScale)
                {
                    scale = EditPhotoCanvas.MaxScale;
                }

                m_EditCanvas.ScalePhoto(scale,true);
            }
            else
            {
                scale = m_EditCanvas.CurrentScale / ( zoomFactor - 0.03 * r.NextDouble());
                // On the way out, the scale is clamped to MinScale.
                if (scale <= EditPhotoCanvas.MinScale)
                {
                    scale = EditPhotoCanvas.MinScale;
                }
                m_EditCanvas.ScalePhoto(scale,false);
            }
            // The slider is moved to match the canvas after scaling. ScaleSlider_ValueChanged then
            // sees the position of the current scale and returns, so the photo is not scaled a
            // second time.
            m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.CurrentScale);
            // Refreshes the fit button and stores the new scale in the history's current node.
            SetFitButtonEnabled();
            UpdateCurrentScale();
        }


        /// <summary>
        /// get ScaleSlider;
        /// </summary>
        public NESlider ScaleSlider
        {
            get
            {
                return m_ScaleSlider;
            }
        }
        /// <summary>
        /// Initialize the image with the specified source.
        /// </summary>
        public void InitImage()
        {
            // Reads the photo chosen for editing from the shared edit-browse data source. The cast
            // assumes a CurrentEditPhoto is stored there, and the path is lower-cased before
            // loading.
            CurrentEditPhoto info = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhotoShow as CurrentEditPhoto;
            string filePath = info.FilePath.ToLower();
            InitImage(filePath);
        }

        /// <summary>
        /// Initialize the image with the specified source from photo View
        /// </summary>
        public void InitImageFromPhoebeView(string sFilePath)
        {
            // The manager is cleared and dropped here, so if loading below fails, EditImageManager
            // stays null instead of keeping the previous photo's history.
            if (m_editImageManager != null)
            {
                m_editImageManager.ClearAllData();
                m_editImageManager = null;
            }

            InitImage(sFilePath);
        }

        /// <summary>
        /// Initialize the image with the specified source.
        /// </summary>
        /// <param name="sFilePath">Path of photo.</param>
        private void InitImage(string sFilePath)
        {
            // The canvas receives the image's scale transform, and its rotation is reset before
            // anything is loaded.
            m_EditCanvas.m_ScaleTransform = this.m_ShowEditImageControl.FindName("PART_EditPhotoScaleTransform") as ScaleTransform;
            m_EditCanvas.RotateAngle = 0;
            string tempImagePath = null;

            // The temp directory lives under the application data path and is emptied on every
            // load. A failure to delete or create it is ignored here, and a later failed copy is
            // what reports the problem.
            m_sEditTempImageDir = PhoebeGlobalUtil.GetAppDataPath() + @"\EditTempImageDir";
            try
            {
                if (System.IO.Directory.Exists(m_sEditTempImageDir))
                {
                    System.IO.Directory.Delete(m_sEditTempImageDir, true);
                }
                System.IO.Directory.CreateDirectory(m_sEditTempImageDir);
            }
            catch (Exception)
            {
            }

            Guid guid = Guid.NewGuid();
            // The unedited copy is named first plus a GUID with a .jpg extension and becomes the
            // first history node. AfterEditImage saves later edits beside it under plain GUID
            // names.
            tempImagePath = m_sEditTempImageDir + @"\first" + guid + ".jpg";
            try
            {
                // If the copy fails, the save-failed dialog is shown for the path's drive and the
                // error is logged. Loading then stops, and the display and manager stay as they
                // were.
                System.IO.File.Copy(sFilePath, tempImagePath);
            }
            catch (Exception ex)
            {
                SaveTempImageFaile(tempImagePath);
                PhoebeGlobalTrace.WriteMsgLog("InitImage:" + ex.Message.ToString(), false);
                return;
            }

            // The photo is displayed from its source path, not from the copy. If that fails, the
            // method returns before a manager is built.
            if (!DisplayPhoto(sFilePath))
            {
                return;
            }
            // The temporary directory was wiped above, so an existing manager's history points at
            // removed files; the history starts again from the new first copy.
            if (m_editImageManager != null)
            {
                m_editImageManager.ClearAllData();
            }
            // The new manager starts with the copy's path and the canvas scale as it stands after
            // display.
            EditImageStruct editImageStruct = new EditImageStruct();
            editImageStruct.m_sPath = tempImagePath;
            editImageStruct.m_dCurrentScale = m_EditCanvas.CurrentScale;
            this.m_editImageManager = new EditImgManager(editImageStruct);


            // InitShowPhotoCompletedEvent is raised only after a successful load. The scale is
            // recorded and the status bar is notified after it.
            RoutedEventArgs e = new RoutedEventArgs(PhotoEvents.InitShowPhotoCompletedEvent);
            this.RaiseEvent(e);
            UpdateCurrentScale();
            this.UpdateImageInfo();
        }

        /// <summary>
        /// function of DisplayPhoto
        /// </summary>
        /// <returns>false when the photo could not be loaded</returns>
        private bool DisplayPhoto(string sFilePath)
        {
            // The delegate captures bDisplayed and sets it only after LoadImage succeeds. The
            // value is read as soon as Invoke_s returns, so true means the load had completed by
            // then. With no current Application, the method returns false without loading.
            bool bDisplayed = false;
            ThreadStart method = null;
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                DispatcherPriority priority = DispatcherPriority.Normal;
                if (method == null)
                {
                    method = delegate
                    {
                        // The main window shows a wait cursor during loading and is set back to
                        // the arrow on both the failure and the success path.
                        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
                        try
                        {
                            this.m_ShowEditImageControl.LoadImage(new Uri(sFilePath));
                        }
                        catch(Exception ex)
                        {
                            PhoebeGlobalTrace.WriteMsgLog("DisplayPhoto:" + ex.Message, false);
                            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                            return ;
                        }
                        bDisplayed = true;
                        // Fit scale and slider position are computed only when the load succeeded.
                        this.CalculateShowImageData();
                        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                    };
                }
                PhoebeGlobalUtil.Invoke_s(dispatcher, priority, method);
            }
            return bDisplayed;
        }

        /// <summary>
        /// CalculateShowImageData
        /// </summary>
        private void CalculateShowImageData()
        {
            // An image size that reports IsEmpty stops the method after logging, and canvas, fit
            // scale and slider stay unchanged.
            Size orginSize = this.m_ShowEditImageControl.GetImageSize();
            if (orginSize.IsEmpty)
            {
                PhoebeGlobalTrace.WriteMsgLog("CalculateShowImageData orginSize is Empty ", false);
                return;
            }
            Size imageContentSize = new Size();
            // The image's pixel size is fitted into the canvas less 20 pixels in each dimension.
            // CalculateAdaptionScale receives the original and fitted widths.
            PhoebeGlobalImage.GetScaleSize((uint)orginSize.Width, (uint)orginSize.Height,
                (uint)m_EditCanvas.ActualWidth - 20, (uint)m_EditCanvas.ActualHeight - 20, out imageContentSize);
            m_EditCanvas.ImageContentSize = imageContentSize;
            m_EditCanvas.ImageOrginSize = orginSize;
            m_EditCanvas.ImageContentSize = imageContentSize;
            m_EditCanvas.CalculateAdaptionScale(orginSize.Width, imageContentSize.Width);
            // AdaptionScale is a percentage like CurrentScale, so PreScale stores it as a factor,
            // for example 25 becomes 0.25.
            m_EditCanvas.PreScale = m_EditCanvas.AdaptionScale / 100;
            m_EditCanvas.ClipFrame.ImageResolution = orginSize;
            // Assigning Maximum first makes the next assignment a real change unless the fit scale
            // itself maps to Maximum. ValueChanged then fires, and the handler rescales the canvas
            // to the fit scale.
            m_ScaleSlider.Value = m_ScaleSlider.Maximum;
            m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.AdaptionScale);
            SetFitButtonEnabled();
        }

        /// <summary>
        /// function of OnRemoveControl;
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            // Only clears the loaded flag. The image, the manager and the temporary files stay in
            // place.
            m_contentLoaded = false;
        }

        /// <summary>
        /// Update ShowBitmap to ImageSource;
        /// </summary>
        /// <param name="srcBitmap">srcBitmap.</param>
        /// <param name="editImageStruct">editImageStruct.</param>
        /// <param name="isOrginPhoto">isOrginPhoto.</param>
        public bool UpdateBitMapToImageSource(System.Drawing.Bitmap srcBitmap, 
            EditImageStruct editImageStruct, bool isOrginPhoto)
        {
            
            // ShowBitMap receives a clone and the caller's bitmap is then disposed, so callers
            // must not use srcBitmap after this call.
            this.m_ShowEditImageControl.ShowBitMap = (System.Drawing.Bitmap)srcBitmap.Clone();
            if (srcBitmap != null)
            {
                srcBitmap.Dispose();
            }
            // The display is rebuilt only when ConvertModifyToOrignal returns true. Otherwise the
            // failure is logged and false is returned.
            if (this.m_ShowEditImageControl.ConvertModifyToOrignal())
            {
                Size orginSize = this.m_ShowEditImageControl.GetImageSize();
                if (orginSize.IsEmpty)
                {
                    PhoebeGlobalTrace.WriteMsgLog("UpdateBitMapToImageSource orginSize is Empty ", false);
                    return false;
                }

                m_EditCanvas.ImageOrginSize = orginSize;
                Size imageContentSize = new Size();                
                PhoebeGlobalImage.GetScaleSize((uint)orginSize.Width, (uint)orginSize.Height,
                    (uint)m_EditCanvas.ActualWidth - 20 , (uint)m_EditCanvas.ActualHeight - 20, out imageContentSize);
                m_EditCanvas.CalculateAdaptionScale(orginSize.Width, imageContentSize.Width);
                
                // An original photo is shown at the fit scale. Any other history entry is shown at
                // the scale saved with it in editImageStruct.
                if (isOrginPhoto)
                {

                    m_EditCanvas.CurrentScale = m_EditCanvas.AdaptionScale;
                }
                else
                {
                    m_EditCanvas.CurrentScale = editImageStruct.m_dCurrentScale;
                }
                // Content size is the pixel size times the percentage scale. For example,
                // 2000x1500 at 25 gives 500x375.
                Size contentSize = new Size(0.0, 0.0);
                contentSize.Width = orginSize.Width * m_EditCanvas.CurrentScale / 100;
                contentSize.Height = orginSize.Height * m_EditCanvas.CurrentScale / 100;
                if (contentSize.IsEmpty)
                {
                    PhoebeGlobalTrace.WriteMsgLog("UpdateBitMapToImageSource imageContentSize is Empty ", false);
                    return false;
                }
                // Rotation is reset, and the scale transform, PreScale and ShowImage size are
                // aligned with CurrentScale. ShowImage gets content size divided by the scale
                // factor, which comes back to the pixel size.
                m_EditCanvas.RotateAngle = 0;
                m_EditCanvas.ClipFrame.ImageResolution = orginSize;
                m_EditCanvas.m_ScaleTransform.ScaleX = m_EditCanvas.CurrentScale / 100;
                m_EditCanvas.m_ScaleTransform.ScaleY = m_EditCanvas.m_ScaleTransform.ScaleX;
                m_EditCanvas.PreScale = m_EditCanvas.m_ScaleTransform.ScaleX;
                m_EditCanvas.ImageContentSize = contentSize;
                m_EditCanvas.ShowImage.Width = m_EditCanvas.ImageContentSize.Width / m_EditCanvas.m_ScaleTransform.ScaleX;
                m_EditCanvas.ShowImage.Height = m_EditCanvas.ImageContentSize.Height / m_EditCanvas.m_ScaleTransform.ScaleY;

                // The image is centred on the canvas. For example, 500x375 content on an 800x600
                // canvas is placed at 150, 112.5.
                double posx = (m_EditCanvas.ActualWidth - m_EditCanvas.ImageContentSize.Width) / 2;
                double posy = (m_EditCanvas.ActualHeight - m_EditCanvas.ImageContentSize.Height) / 2;

                m_EditCanvas.DisplayPhoto(posx, posy);
                m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.CurrentScale);
                SetFitButtonEnabled();
                return true;
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("ConvertModifyToOrignal failed ", false);
                return false;
            }
            
        }

        #region one key effect
        /// <summary>
        /// OneKeyEffect Event delegate
        /// </summary>
        /// <param name="oneKeyEffect">The oneKeyEffect</param>
        public void OnOneKeyEffectHandler(OneKeyEffectEnum oneKeyEffect)
        {
            // The tip and the wait cursor are set first. Dispatcher.Invoke returns only after the
            // effect has run, so EndDoEffectUI restores the cursor and hides the tip after the
            // work is done.
            BeforeDoEffectUI(PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_OneKeyEffect"));
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(delegate()
                                                            {
                                                                DoOnKeyEffect(oneKeyEffect);
                                                            }));
            EndDoEffectUI();
        }

        /// <summary>
        /// before edit operation, some UI operation
        /// </summary>
        /// <param name="sTip">display tip info for user</param>
        private void BeforeDoEffectUI(string sTip)
        {           
            // Shows the tip text in the tip panel and a wait cursor on the main window.
            // EndDoEffectUI undoes both.
            this.SetProgressTip(sTip);
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
        }

        /// <summary>
        /// end edit operation, some UI operation
        /// </summary>
        private void EndDoEffectUI()
        {
            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            CloseProgressTip();
        }


        /// <summary>
        /// SaveTempImageFaile handle
        /// </summary>
        /// <param name="path">path of temp save image</param>
        private void SaveTempImageFaile(string path)
        {
            // The text before the first colon is passed to SaveFailedWindow, for example C from a
            // path starting C:\, so the path must contain a colon.
            string letter = path.Substring(0, path.IndexOf(":"));            
            SaveFailedWindow messageWindow = new SaveFailedWindow(letter);
            messageWindow.Owner = System.Windows.Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(messageWindow);
            messageWindow.ShowWindowAnimation();
            try
            {
                // Whatever the dialog returns, and any exception it throws, the method simply
                // ends.
                bool? dialogResult = messageWindow.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value == false)
                {
                    return;
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Returns true without saving when the bitmap or the path is null. A failed save shows the
        /// save-failed dialog and returns false.
        /// </summary>
        public bool SaveBitmap(System.Drawing.Bitmap bitmap,string imagePath)
        { 
            bool result = true;
            if (bitmap != null && imagePath != null)
            {
                
                try
                {
                    // 32bppArgb bitmaps are written as PNG, which keeps the alpha channel. All
                    // other formats are written as JPEG, whatever extension the path has.
                    if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
                    {
                        bitmap.Save(imagePath, ImageFormat.Png);
                    }
                    else
                    {
                        bitmap.Save(imagePath, ImageFormat.Jpeg);
                    }
                }
                catch (Exception )
                {
                    result = false;
                }                
            }
            if (!result)
            {
                SaveTempImageFaile(imagePath);
            }
            return result;
        }

        /// <summary>
        /// do operation After edit photo
        /// </summary>
        /// <param name="bitmap">Bitmap after Edit</param>
        private bool AfterEditImage(System.Drawing.Bitmap bitmap)
        {
            // Relies on InitImage having set m_sEditTempImageDir and created the manager.
            Guid guid = Guid.NewGuid();
            string imagePath = m_sEditTempImageDir + @"\" + guid + ".jpg";

            bool bSave = SaveBitmap(bitmap, imagePath);
            if (bSave)
            {
                EditImageStruct editImageStruct = new EditImageStruct();
                editImageStruct.m_sPath = imagePath;
                editImageStruct.m_dCurrentScale = m_EditCanvas.CurrentScale;
                // The new file becomes a history node holding the current scale. A fresh edit
                // enables undo and the original-photo button and disables redo.
                m_editImageManager.InsertTempImagePathNode(editImageStruct);
                m_PhotoEditToolBarAreaControl.SetUndoButtonItemEnalbe(true);
                m_PhotoEditToolBarAreaControl.SetOrginPhotoButtonItemEnalbe(true);
                m_PhotoEditToolBarAreaControl.SetRedoButtonItemEnalbe(false);
            }

            return bSave;
        }

        private void UpdateCurrentScale()
        {
            // Stores the canvas scale in the manager's current node. Does nothing before a manager
            // exists.
            if (m_editImageManager != null)
            {
                m_editImageManager.SetCurrentScale(m_EditCanvas.CurrentScale);
            }            
        }

        /// <summary>
        /// do One key effect;
        /// </summary>
        private void DoOnKeyEffect(OneKeyEffectEnum oneKeyEffect)
        {
            bool bResult = false;
            // Each wrapper call changes ShowBitMap in place and returns whether it succeeded. An
            // enum value not listed here leaves bResult false, and the failure is only logged.
            switch (oneKeyEffect)
            {
                case OneKeyEffectEnum.LUCKY:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.AutoAdjustLevels(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.SKINWHITE:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.SkinEnhance(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.DREAM:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.SoftGlower(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.STUDIO:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Studio(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.LOMO:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Lomo(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.REVERSAL:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.NegativePrint(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.RESTOREOLD:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Retro(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.BLACKANDWHITE:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Grayscale(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.SKETCH:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Sketch(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                case OneKeyEffectEnum.OLDPHOTO:
                    bResult = PhotoEdit.Wrapper.ImageProcessWrapper.OldPhoto(this.m_ShowEditImageControl.ShowBitMap);
                    break;
                default:
                    break;
            }
            if (bResult)
            {                
                // The changed bitmap is saved as a new history entry before ConvertModifyToOrignal
                // runs. If saving fails, the change stays in ShowBitMap but gets no history node.
                if (AfterEditImage(this.m_ShowEditImageControl.ShowBitMap))
                {
                    this.m_ShowEditImageControl.ConvertModifyToOrignal();
                    UpdateCurrentScale();
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("SaveTempImage failed ", false);
                }
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("OnOneKeyEffectHandler DoEffect failed ", false);

            }
        }
        #endregion

        #region rotate effect
        /// <summary>
        /// Rotate Effect Event delegate
        /// </summary>
        /// <param name="rotateEnum">The rotateEnum</param>
        public bool OnRotateEffectHandler(RotateEnum rotateEnum)
        {
            // Unlike the other effect handlers, rotation runs directly on the calling thread
            // without Dispatcher.Invoke.
            bool bResult = false;
            BeforeDoEffectUI(PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdjustDirection"));
            bResult = DoRotateEffect(rotateEnum);
            EndDoEffectUI();
            return bResult;
        }

        /// <summary>
        /// do rotate effect;
        /// </summary>
        /// <param name="rotateEnum">rotate effect Enum</param>
        private bool DoRotateEffect(RotateEnum rotateEnum)
        {
            bool bResult = true;
            // RotateFlip changes ShowBitMap in place, and Rotate270 turns it a quarter
            // counter-clockwise. RotateAngle wraps modulo 360, for example 270 plus 270 is 540,
            // which becomes 180. Rotate180FlipX gives the same result as a vertical flip. Mirrors
            // leave RotateAngle unchanged, and an unknown value returns false.
            switch (rotateEnum)
            {
                case RotateEnum.AntiClockWiseRotate:
                    m_ShowEditImageControl.ShowBitMap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    this.m_EditCanvas.RotateAngle = (m_EditCanvas.RotateAngle + 270) % 360;
                    break;
                case RotateEnum.ClockWiseRotate:
                    this.m_ShowEditImageControl.ShowBitMap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    this.m_EditCanvas.RotateAngle = (m_EditCanvas.RotateAngle + 90) % 360;
                    break;
                case RotateEnum.HorMirror:
                    this.m_ShowEditImageControl.ShowBitMap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case RotateEnum.VerMirror:
                    this.m_ShowEditImageControl.ShowBitMap.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;
                default:
                    bResult = false;
                    break;
            }

            if (bResult)
            {
                // The orientation tag is reset before saving, so software that honours it does not
                // turn the saved pixels a second time.
                this.AdjustBitmapOrientation(this.m_ShowEditImageControl.ShowBitMap);
                if (AfterEditImage(this.m_ShowEditImageControl.ShowBitMap))
                {
                    this.m_ShowEditImageControl.ConvertModifyToOrignal();
                    // Only quarter turns swap the displayed width and height and recompute the fit
                    // scale from the new pixel size. Mirrors keep the layout.
                    if (rotateEnum == RotateEnum.AntiClockWiseRotate || rotateEnum == RotateEnum.ClockWiseRotate)
                    {
                        m_EditCanvas.ImageContentSize = new Size(m_EditCanvas.ImageContentSize.Height, m_EditCanvas.ImageContentSize.Width);
                        Size orginSize = this.m_ShowEditImageControl.GetImageSize();
                        m_EditCanvas.ClipFrame.ImageResolution = orginSize;
                        Size imageContentSize = new Size();
                        PhoebeGlobalImage.GetScaleSize((uint)orginSize.Width, (uint)orginSize.Height,
                            (uint)m_EditCanvas.ActualWidth - 20, (uint)m_EditCanvas.ActualHeight - 20, out imageContentSize);
                        m_EditCanvas.CalculateAdaptionScale(orginSize.Width, imageContentSize.Width);
                        m_EditCanvas.DisplayPhoto();
                        SetFitButtonEnabled();
                    }
                    UpdateCurrentScale();
                    this.UpdateImageInfo();
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("SaveTempImage failed ", false);
                }
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("DoRotateEffect Failed", false);
            }
            return bResult;
           
        }

        /// <summary>
        /// adjust bitmap orientation.
        /// </summary>
        /// <param name="bitmap">bitmap</param>
        private void AdjustBitmapOrientation(System.Drawing.Bitmap bitmap)
        {
            try
            {
                // 0x0112 is the EXIF orientation tag, and the value 1 means no rotation. Images
                // without the tag make GetPropertyItem throw, which is swallowed, and those
                // bitmaps are left as they are.
                PropertyItem propOrientation = bitmap.GetPropertyItem(0x0112);    // Orientation tag    
                if (propOrientation != null)
                {
                    propOrientation.Value = BitConverter.GetBytes(1);
                    bitmap.SetPropertyItem(propOrientation);
                }
            }
            catch (Exception)
            { 
            }
        }
        #endregion

        #region advanced adjust effect
        /// <summary>
        /// Advanced Adjust Effect Event delegate
        /// </summary>
        /// <param name="data">The data</param>
        public void OnAdvancedAdjustEffectHandler(AdvancedData data)
        {
            // As with one-key effects, Invoke waits for the adjustment, so the tip and cursor are
            // reset only after it has finished.
            BeforeDoEffectUI(PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdvancedAjust"));
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(delegate()
                                                            {
                                                                DoAdvancedAdjustEffect(data);
                                                            }));
            EndDoEffectUI();
        }

        /// <summary>
        /// do advanced Adjust effect;
        /// </summary>
        /// <param name="data">advanced adjust data</param>
        private void DoAdvancedAdjustEffect(AdvancedData data)
        {
            bool bResult = false;
            switch (data.AdvanceAdjustEnum)
            {
                case AdvanceAdjustEnum.AdvancedAdjust:
                    double brightness = data.Brightness;
                    int saturation = data.Saturation;
                    int contrast = data.Contrast;
                    int sharpen = data.Sharpen;
                    bResult = true;
                    // Each adjustment pass calls ConvertOrignalToModify first, and the settings
                    // are applied to what that call leaves in ShowBitMap. A zero value skips its
                    // step, and any failed step makes bResult false.
                    m_ShowEditImageControl.ConvertOrignalToModify();
                    if (brightness != 0)
                    {
                        bResult &= PhotoEdit.Wrapper.ImageProcessWrapper.AdjustBrightness(this.m_ShowEditImageControl.ShowBitMap, brightness);
                    }

                    if (saturation != 0)
                    {
                        bResult &= PhotoEdit.Wrapper.ImageProcessWrapper.AdjustHSB(this.m_ShowEditImageControl.ShowBitMap, 0, saturation, 0);
                    }

                    if (contrast != 0)
                    {
                        bResult &= PhotoEdit.Wrapper.ImageProcessWrapper.AdjustContrast(this.m_ShowEditImageControl.ShowBitMap, contrast);
                    }
                    if (sharpen != 0)
                    {
                        bResult &= PhotoEdit.Wrapper.ImageProcessWrapper.Sharpen(this.m_ShowEditImageControl.ShowBitMap, sharpen);
                    }

                    break;
                // Reset and Cancel only call ConvertOrignalToModify and then refresh the source.
                case AdvanceAdjustEnum.Reset:
                case AdvanceAdjustEnum.Cancel:

                    m_ShowEditImageControl.ConvertOrignalToModify();
                    bResult = true;
                    break;
                case AdvanceAdjustEnum.Apply:
                    // Apply calls ConvertModifyToOrignal and saves a history entry but does not
                    // set bResult. UpdateSource below therefore runs only for a fully successful
                    // AdvancedAdjust, Reset or Cancel.
                    m_ShowEditImageControl.ConvertModifyToOrignal();

                    if (AfterEditImage(this.m_ShowEditImageControl.ShowBitMap))
                    {
                        UpdateCurrentScale();
                    }
                    else
                    {
                        PhoebeGlobalTrace.WriteMsgLog("SaveTempImage failed ", false);
                    }
                    break;
                default:
                    break;
            }
            if (bResult)
            {
                m_ShowEditImageControl.UpdateSource();
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("DoAdvancedAdjustEffect DoEffect failed ", false);
            }
        }
        #endregion


        #region Size effect

        /// <summary>
        /// Size Effect Event delegate
        /// </summary>
        /// <param name="newData">new Image Size</param>
        /// <returns>if success return true else return false</returns>
        public bool OnSizeEffectHandler(SizeAdjustData newData)
        {
            bool result = false;
            BeforeDoEffectUI(PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdjustSize"));
            // The delegate writes result, and the value is complete here because Invoke waits for
            // the delegate to finish.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(delegate()
                                                            {
                                                                result = DoSizeEffect(newData);
                                                            }));
            EndDoEffectUI();
            return result;
        }


        /// <summary>
        /// do Size effect.
        /// </summary>
        /// <param name="newData">new Image Size</param>
        private bool DoSizeEffect(SizeAdjustData newData)
        {
            // The target bitmap keeps the current pixel format. Convert.ToInt32 rounds the
            // requested size to the nearest even integer on ties, so 640.5 becomes 640 and 641.5
            // becomes 642.
            Bitmap dstBitmap = new Bitmap(Convert.ToInt32(newData.adjustSize.Width),
                    Convert.ToInt32(newData.adjustSize.Height), this.m_ShowEditImageControl.ShowBitMap.PixelFormat);
            bool bResult =  PhotoEdit.Wrapper.ImageProcessWrapper.Resample(this.m_ShowEditImageControl.ShowBitMap,dstBitmap);
            if (bResult)
            {
                // On success the old ShowBitMap is disposed and replaced by the resampled bitmap.
                // On either failure the new bitmap is disposed and ShowBitMap stays as it was.
                if (AfterEditImage(dstBitmap))
                {
                    this.m_ShowEditImageControl.ShowBitMap.Dispose();
                    this.m_ShowEditImageControl.ShowBitMap = dstBitmap;
                    this.m_ShowEditImageControl.ConvertModifyToOrignal();
                    DoSizeEffectInit();
                    UpdateCurrentScale();
                    this.UpdateImageInfo();
                }
                else
                {
                    dstBitmap.Dispose();
                    PhoebeGlobalTrace.WriteMsgLog("SaveTempImage failed ", false);
                }
            }
            else
            {
                dstBitmap.Dispose();
                PhoebeGlobalTrace.WriteMsgLog("DoSizeEffect  failed ", false);
            }
            return bResult;            
        }

        /// <summary>
        /// Recalculate the display data of the changed photo.
        /// </summary> 
        private void DoSizeEffectInit()
        {
            // Re-fits after the pixel size changed. The photo is shown at the fit scale, rotation
            // is reset and the scale transform matches CurrentScale.
            Size orginSize = this.m_ShowEditImageControl.GetImageSize();
            Size imageContentSize = new Size();
            PhoebeGlobalImage.GetScaleSize((uint)orginSize.Width, (uint)orginSize.Height,
                (uint)this.m_EditCanvas.ActualWidth - 20, (uint)this.m_EditCanvas.ActualHeight - 20, out imageContentSize);
            m_EditCanvas.ImageContentSize = imageContentSize;
            m_EditCanvas.ImageOrginSize = orginSize;
            m_EditCanvas.ImageContentSize = imageContentSize;
            m_EditCanvas.RotateAngle = 0;
            m_EditCanvas.CalculateAdaptionScale(orginSize.Width, imageContentSize.Width);
            this.m_EditCanvas.CurrentScale = m_EditCanvas.AdaptionScale;
            this.m_EditCanvas.m_ScaleTransform.ScaleX = m_EditCanvas.CurrentScale / 100;
            this.m_EditCanvas.m_ScaleTransform.ScaleY = m_EditCanvas.m_ScaleTransform.ScaleX;
            this.m_EditCanvas.PreScale = m_EditCanvas.m_ScaleTransform.ScaleX;
            m_EditCanvas.ClipFrame.ImageResolution = orginSize;
            m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.AdaptionScale);

            // The image is centred on the canvas. For example, 500x400 content on an 800x600
            // canvas is placed at 150, 100.
            double posx = (m_EditCanvas.ActualWidth - m_EditCanvas.ImageContentSize.Width) / 2;
            double posy = (m_EditCanvas.ActualHeight - m_EditCanvas.ImageContentSize.Height) / 2;
            // ShowImage is sized at content divided by the scale factor, which equals the photo's
            // pixel size.
            m_EditCanvas.ShowImage.Width = m_EditCanvas.ImageContentSize.Width / m_EditCanvas.m_ScaleTransform.ScaleX;
            m_EditCanvas.ShowImage.Height = m_EditCanvas.ImageContentSize.Height / m_EditCanvas.m_ScaleTransform.ScaleY;
            m_EditCanvas.DisplayPhoto(posx, posy);
            SetFitButtonEnabled();
        }


        #endregion

        #region crop effect

        /// <summary>
        /// Crop Effect Event delegate
        /// </summary>
        /// <param name="cropOperationData">crop operation data</param>
        public bool OnCropEffectHandler(CropOperationData cropOperationData)
        {
            bool result = false;
            // CropSizeChanged and ResetSize only change the clip frame and return false; only Apply can
            // return true.
            if (cropOperationData.CropOperation == CropOperationEnum.CropSizeChanged)
            {
                m_EditCanvas.ClipFrame.ClipSize = new Size(cropOperationData.Width, cropOperationData.Height);
                m_EditCanvas.ClipFrame.CropMode = cropOperationData.CropMode;
            }
            else if (cropOperationData.CropOperation == CropOperationEnum.Apply)
            {
                // Apply crops to the clip frame's RealClipRect, the only branch that edits the
                // photo.
                Rect rect = m_EditCanvas.ClipFrame.RealClipRect;
                result = DoCropEffect(rect);
            }
            else if (cropOperationData.CropOperation == CropOperationEnum.ResetSize)
            {
                m_EditCanvas.ClipFrame.ResetClipSize();
            }
            return result;
        }

        /// <summary>
        /// do crop effect.
        /// </summary>
        /// <param name="rect">rect</param>
        private bool DoCropEffect(Rect rect)
        {
            bool result = false;
            Bitmap curBitmap = m_ShowEditImageControl.ShowBitMap;
            // The rectangle must lie inside the bitmap and have a positive size. For example, on a
            // 1000x800 photo, X 900 with width 200 reaches 1100 and is refused. A refused
            // rectangle is logged, an alert is shown, and false is returned.
            if (rect.Width + rect.X > curBitmap.Width || rect.Height + rect.Y > curBitmap.Height
                || rect.X < 0 || rect.Y < 0 || rect.Width <= 0 || rect.Height <= 0)
            {
                try
                {
                    string strRect = "Rect is: X-" + rect.X.ToString() + "Y-" + rect.Y.ToString() + "Width-" + rect.Width.ToString() + "Height-" + rect.Height.ToString();
                    string strBitmap = "PhotoSize is: Width-" + curBitmap.Width.ToString() + "Height-" + curBitmap.Height.ToString();
                    PhoebeGlobalTrace.WriteMsgLog(strRect, false);
                    PhoebeGlobalTrace.WriteMsgLog(strBitmap, false);
                }
                catch (Exception )
                {
                }

                MsgBoxWindow messageBox = new MsgBoxWindow("",
                    PhoebeGlobalUtil.GetStringByID("SID_PhotoEditMsg_InvalidCropRect"),
                    "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "", "");
                messageBox.Owner = Application.Current.MainWindow;
                messageBox.SetMsgBoxIcon(MsgBoxWindowType.Alert);
                messageBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.BtnIndex_2);
                messageBox.ShowMsgBox(true);
            }
            else
            {
                // Size and origin are truncated to whole pixels, for example 10.7 becomes 10. As
                // with resizing, the new bitmap replaces ShowBitMap only if it was clipped and
                // saved, and it is disposed otherwise.
                Bitmap dstBitmap = new Bitmap((int)rect.Width, (int)rect.Height, m_ShowEditImageControl.ShowBitMap.PixelFormat);
                bool bResult = PhotoEdit.Wrapper.ImageProcessWrapper.Clip(this.m_ShowEditImageControl.ShowBitMap,dstBitmap, (int)rect.X, (int)rect.Y);
                if (bResult)
                {
                    if (AfterEditImage(dstBitmap))
                    {
                        this.m_ShowEditImageControl.ShowBitMap.Dispose();
                        this.m_ShowEditImageControl.ShowBitMap = dstBitmap;
                        this.m_ShowEditImageControl.ConvertModifyToOrignal();
                        // The cropped photo is re-fitted the same way as a resized one.
                        this.DoSizeEffectInit();
                        UpdateCurrentScale();
                        this.UpdateImageInfo();
                        result = true;
                    }
                    else
                    {
                        dstBitmap.Dispose();
                        PhoebeGlobalTrace.WriteMsgLog("SaveTempImage failed ", false);
                    }
                }
                else
                {
                    dstBitmap.Dispose();
                    PhoebeGlobalTrace.WriteMsgLog("DoCropEffect DoEffect failed ", false);
                }
            }
            return result;
        }


        /// <summary>
        /// edit photo to be clip mode;
        /// </summary>
        public void InitCropContentData()
        {
            // Only shows the clip frame. IsClipingPhoto is not changed here.
            m_EditCanvas.ClipFrame.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// edit photo exit clip mode;
        /// </summary>
        public void OnExitCropEffect()
        {           
            // Only hides the clip frame.
            m_EditCanvas.ClipFrame.Visibility = Visibility.Hidden;            
        }

        #endregion

        /// <summary>
        /// set photo Edit progress tip;
        /// </summary>
        /// <param name="tip">tip</param>
        private void SetProgressTip(string tip)
        {
            // The tip panel stays visible with this text until CloseProgressTip hides it.
            m_TipTextBlock.Text = tip;
            m_TipPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// close photo Edit progress tip;
        /// </summary>
        private void CloseProgressTip()
        {
            m_TipPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// handle the OriSizeButton click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OriSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsClipingPhoto)
            {
                return;
            }            
            // Moving the slider to the 100 percent position scales the photo through
            // ScaleSlider_ValueChanged, and the fit button is then enabled.
            SetImageToOrignalSize();
            m_FitWinBtn.IsEnabled = true;
        }

        /// <summary>
        /// handle the FitWinBtn click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void FitWinBtn_Click(object sender, RoutedEventArgs e)
        {
            // This handler is not blocked by IsClipingPhoto, but the slider handler it relies on
            // returns early while cropping. In that case only the button state changes.
            SetImageToFitCanvas();
            m_FitWinBtn.IsEnabled = false;
        }

        /// <summary>
        /// set photo to display on canvas fit.
        /// </summary>
        public void SetImageToFitCanvas()
        {            
            // Only moves the slider, and the scaling itself happens in ScaleSlider_ValueChanged.
            // If the slider is already at that position, no change event fires and nothing is
            // rescaled.
            m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.AdaptionScale);
        }

        /// <summary>
        /// set photo to display on canvas orgin scale.
        /// </summary>
        private void SetImageToOrignalSize()
        {           
            // ScaleToSliderValue(100) returns 100 through its first branch.
            m_ScaleSlider.Value = (double)ScaleToSliderValue(100);
        }

        /// <summary>
        /// Update Image's Information to Status Bar;
        /// </summary>
        private void UpdateImageInfo()
        {
            // Nothing happens when no delegate was given.
            if (m_UpdateImageInfoDelegate != null)
            {
                m_UpdateImageInfoDelegate();
            }
        }

        /// <summary>
        /// ScaleSlider ValueChanged Handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedPropertyChangedEventArgs.</param>
        private void ScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsClipingPhoto)
            {
                return;
            }		
	        // If the new position is the one the current scale maps to, the canvas already has
	        // that scale and nothing is done. This happens when ScalePhoto,
	        // UpdateBitMapToImageSource or OnCanvasSizeChanged move the slider after scaling.
	        if (e.NewValue == ScaleToSliderValue(m_EditCanvas.CurrentScale))
	        {
	            return;
	        }
	        double tempScale;
	        // This is the inverse of ScaleToSliderValue: within 0.5 of the midpoint the scale is
	        // exactly 100 percent. Above the midpoint the upper half maps linearly onto 100 to
	        // 1700 percent, and below it the lower half maps onto 0 to 100. With a Maximum of 200,
	        // positions 150 and 50 give 900 and 50.
	        if (Math.Abs(e.NewValue - m_ScaleSlider.Maximum / 2) <= 0.5)
	        {
	            tempScale = 100;
	        }
	        else if (e.NewValue >= m_ScaleSlider.Maximum / 2 + 0.5)
	        {
	            tempScale = 100 + (1600 *
		        (e.NewValue - m_ScaleSlider.Maximum / 2) / (m_ScaleSlider.Maximum / 2));
	        }
	        else
	        {
	            tempScale = e.NewValue * 100 / (m_ScaleSlider.Maximum / 2);
	        }
	        // The direction flag comes from the change in slider position. An unchanged value
	        // scales nothing but still refreshes the button and the stored scale.
	        if (e.NewValue < e.OldValue)
	        {
		        m_EditCanvas.ScalePhoto(tempScale, false);
	        }
	        else if(e.NewValue > e.OldValue)
	        {
		        m_EditCanvas.ScalePhoto(tempScale, true);
	        }
	        SetFitButtonEnabled();
	        UpdateCurrentScale();
        }

        /// <summary>
        /// Set enabled state of FitWinBtn;
        /// </summary>
        private void SetFitButtonEnabled()
        {
            // Both scales are truncated to whole percent before comparing, so 45.7 and 45.2 count
            // as fitted and disable the button.
            if ((int)m_EditCanvas.AdaptionScale == (int)m_EditCanvas.CurrentScale)
            {
                m_FitWinBtn.IsEnabled = false;
                return;
            }
           m_FitWinBtn.IsEnabled = true;
        }

        /// <summary>
        /// Slider position that stands for a scale;
        /// </summary>
        /// <param name="scale">Scale value by Percentage</param>
        private int ScaleToSliderValue(double scale)
        {
            // Exactly 100 percent returns 100 directly. Below 100 the scale maps linearly onto the
            // lower half, and above 100 onto the upper half with 1700 at Maximum. With a Maximum
            // of 200, 50 gives 50 and 900 gives 150, and results are truncated to int.
            if (scale == 100)
            {
                return 100;
            }
            if(scale < 100)
            {
                return (int)(scale * (m_ScaleSlider.Maximum / 2) / 100);
            }
            
            return (int)(m_ScaleSlider.Maximum / 2 +
                ((scale - 100) * (m_ScaleSlider.Maximum / 2) / 1600));
        }
        /// <summary>
        /// Get Rotate OrginImage Size
        /// </summary>
        public System.Windows.Size GetOrginSize()
        {
            // Passes straight through to the canvas's rotated original size.
            return m_EditCanvas.GetRotateOrginSize();
        }

        /// <summary>
        /// clear datas in this control
        /// </summary>
        public void ClearData()
        {
            // Clears only the image control's data. The manager and the temporary files are
            // untouched.
            this.m_ShowEditImageControl.ClearData();
        }

        /// <summary>
        /// HandleMapClosedEvent
        /// </summary>
        public void HandleMapClosedEvent()
        {
            // Closing the map returns the photo to the fit scale through the slider.
            SetImageToFitCanvas();
        }

        /// <summary>
        /// MoveImageFromMap
        /// </summary>
        /// <param name="deltaX">deltaX</param>
        /// <param name="deltaY">deltaY</param>
        /// <param name="rectangleWidth">rectangleWidth</param>
        /// <param name="rectangleHeight">rectangleHeight</param>
        public void MoveImageFromMap(double deltaX, double deltaY, double rectangleWidth, double rectangleHeight)
        {
            // Forwards the map's offsets and viewport rectangle size unchanged to the canvas.
            m_EditCanvas.MoveImageFromMap(deltaX, deltaY, rectangleWidth, rectangleHeight);
        }

        /// <summary>
        /// OnCanvasSizeChanged
        /// </summary>
        public void OnCanvasSizeChanged()
        {
            // After the canvas changes size, slider, fit button and stored scale are re-synced
            // from the canvas's CurrentScale, which itself is not changed here.
            m_ScaleSlider.Value = (double)ScaleToSliderValue(m_EditCanvas.CurrentScale);
            this.SetFitButtonEnabled();
            UpdateCurrentScale();
        }
        #endregion
    }
}
