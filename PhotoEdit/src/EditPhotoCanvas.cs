/*
 * Shows one photo on a canvas whose first three children must be, in order, the image, a crop
 * frame and a mini-map, and handles panning, zooming and canvas resizing for it. Zoom is kept as a
 * percentage in CurrentScale and as a factor in m_ScaleTransform, and m_ImageContentSize holds the
 * on-screen image size that all layout steps read. BeforeScalePhoto must store the new percentage
 * before DoScalePhoto runs, because the zoom-in and zoom-out paths read CurrentScale rather than
 * their argument. Drags on the image and on the map become offsets, are clamped by
 * CanculateNewLeftAndTop, and end in DisplayPhoto(left, top), which places image, crop frame and
 * map together.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class EditPhotoCanvas : PhoebeCanvasBase
    {
        #region Public Variables

        /// <summary>
        /// 拖拽空白拖
        /// </summary>
        public const int m_DragBlankWidth = 10;
        public const int m_DragBlankHeight = 10;


        /// <summary>
        /// Zoom bounds are percentages (100 is original size), checked only in BeforeScalePhoto.
        /// </summary>
        public const int MaxScale = 1600;

        public const int MinScale = 1;

        /// <summary>
        /// Registered without metadata, so it reads 0 until CalculateAdaptionScale sets the
        /// fit-to-canvas percentage.
        /// </summary>
        public static readonly DependencyProperty AdaptionScaleProperty = DependencyProperty.Register("AdaptionScale", typeof(double), typeof(EditPhotoCanvas));

        /// <summary>
        /// Percentage, not a factor: 100 means one image pixel per canvas unit, and
        /// m_ScaleTransform holds CurrentScale / 100.
        /// </summary>
        public static readonly DependencyProperty CurrentScaleProperty = DependencyProperty.Register("CurrentScale", typeof(double), typeof(EditPhotoCanvas), new PropertyMetadata(1.0));
        

        public double AdaptionScale
        {
            get
            {
                return (double)GetValue(AdaptionScaleProperty);
            }
            set
            {
                SetValue(AdaptionScaleProperty, value);
            }
        }

        public double CurrentScale
        {
            get
            {
                return (double)GetValue(CurrentScaleProperty);
            }
            set
            {
                SetValue(CurrentScaleProperty, value);
            }
        }

        /// <summary>
        /// A factor (e.g. 0.5), not a percentage; the zoom paths use it as the scale before the
        /// current step to work out how far the image grew or shrank.
        /// </summary>
        public double PreScale
        {
            get
            {
                return m_dPreScale;
            }
            set
            {
                m_dPreScale = value;
            }
        }


        /// <summary>
        /// 展示照片的控件
        /// </summary>
        public Image ShowImage
        {
            get
            {
                UIElementCollection children = this.InternalChildren;
                // Children are read by index and cast, so the canvas content must keep the image
                // at 0, crop frame at 1 and map at 2, or these getters throw.
                return (Image)children[0];
            }
        }

        /// <summary>
        /// 剪切框控件
        /// </summary>
        public PhotoClipFrame ClipFrame
        {
            get
            {
                UIElementCollection children = this.InternalChildren;
                return (PhotoClipFrame)children[1];
            }
        }

        /// <summary>
        /// 地图控件
        /// </summary>
        public EditPhotoMapControl PhotoMapControl
        {
            get
            {
                UIElementCollection children = this.InternalChildren;
                return (EditPhotoMapControl)children[2];
            }
        }

        /// <summary>
        /// 图片原始大小
        /// </summary>
        public Size ImageOrginSize
        {
            get
            {
                return m_ImageOrginSize;
            }
            set
            {
                m_ImageOrginSize = value;
            }
        }

        /// <summary>
        /// 当前比例下图片大小
        /// </summary>
        public Size ImageContentSize
        {
            get
            {
                return m_ImageContentSize;
            }
            set
            {
                m_ImageContentSize = value;
            }
        }

        /// <summary>
        /// 图像旋转角度
        /// </summary>
        public int RotateAngle
        {
            get
            {
                return m_RotateAngle;
            }
            set
            {
                m_RotateAngle = value;
            }
        }     
        #endregion
        #region Protected Variables

        /// <summary>
        /// 上一次元素缩放规格
        /// </summary>
        protected double m_dPreScale = 1;

        /// <summary>
        /// 图片原始大小
        /// </summary>
        protected Size m_ImageOrginSize;
        
        /// <summary>
        /// 图片按原始比例适应画布之前的大小
        /// </summary>
        protected Size m_ImageContentSize;

        /// <summary>
        /// 照片旋转角度
        /// </summary>
        protected int m_RotateAngle;

        #endregion


        #region Event Functions

        #region MouseDown
        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // While cropping, the crop frame owns the mouse, so no panning starts.
            if(ClipFrame.IsVisible)
            {
                return;
            }
            m_isDragInProgress = false;
            m_origCursorLocation = e.GetPosition(this);           
            // If the image fits inside the canvas with 20 pixels to spare on both axes there is
            // nothing to pan; the click is swallowed and no drag state is set.
            if (this.ActualWidth - 20 >= (int)m_ImageContentSize.Width && this.ActualHeight - 20 >= (int)m_ImageContentSize.Height)
            {
                e.Handled = true;
                return;
            }

            //如果点击的是地图控件进行特殊处理
            if (IsInPhotoMapControl(m_origCursorLocation))
            {
                // A press on the map only records the image offsets; MoveImageFromMap later clamps
                // with CanculateNewLeftAndTop, which reads these origin offsets.
                m_origHorizOffset = Canvas.GetLeft(ShowImage);
                m_origVertOffset = Canvas.GetTop(ShowImage);
                return;
            }

            // Only a press on an element that maps to a canvas child starts a drag.
            ElementBeingDragged = FindCanvasChild(e.Source as DependencyObject);
            if (ElementBeingDragged == null)
            {
                return;
            }
            m_origHorizOffset = Canvas.GetLeft(ShowImage);
            m_origVertOffset = Canvas.GetTop(ShowImage);
            m_isDragInProgress = true;
            // Capturing keeps move and up events arriving even when the cursor leaves the canvas
            // during the drag.
            this.CaptureMouse();
            e.Handled = true;
        }

        #endregion

        #region OnPreviewMouseMove
        /// <summary>
        /// 鼠标移动时事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            Point cursorLocation = e.GetPosition(this);
            // Hovering over the map without a drag leaves the cursor to the map control.
            if (IsInPhotoMapControl(cursorLocation) && !m_isDragInProgress)
            {
                return;
            }
            SetCurrentCursor(cursorLocation);

            //剪切照片时不移动
            if (ClipFrame.IsVisible || ElementBeingDragged == null || !m_isDragInProgress)
            {
                return ;
            }
            // Offsets are always measured from the press position, not from the last move, so
            // rounding in DisplayPhoto does not add up over a drag.
            ProcessMovePhotoInCanvas(cursorLocation);            
            e.Handled = true;
        }
        #endregion

        #region OnMouseLeftButtonUp
        /// <summary>
        /// 鼠标左键放开回复起始状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (ClipFrame.IsVisible)
            {
                return;
            }
            // Release runs even without a drag, so the map's drag flag is cleared after any click
            // outside crop mode.
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
            if (PhotoMapControl != null)
            {
                PhotoMapControl.SetDragFlag(false);
            }
            if (m_isDragInProgress)
            {
                m_isDragInProgress = false;
            }
            if (ElementBeingDragged == null)
            {
                return;
            }  
            ElementBeingDragged = null;
        }     
        #endregion

        #endregion

        #region Private Functions

        /// <summary>
        /// Uses strict bounds, so a point exactly on the map's edge counts as outside; a collapsed
        /// map never matches.
        /// </summary>
        private bool IsInPhotoMapControl(Point cursorLocation)
        {
            if (PhotoMapControl.IsVisible)
            {
                double left = Canvas.GetLeft(PhotoMapControl);
                double top = Canvas.GetTop(PhotoMapControl);
                double right = left+PhotoMapControl.ActualWidth;
                double bottom = top + PhotoMapControl.ActualHeight;
                if (cursorLocation.X > left && cursorLocation.X < right &&
                    cursorLocation.Y > top && cursorLocation.Y < bottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 拖动照片时照片位置随之改变
        /// </summary>
        /// <param name="cursorLocation"></param>
        private void ProcessMovePhotoInCanvas(Point cursorLocation)
        {
            // New offset is the press-time image offset plus how far the cursor has moved since
            // the press.
            double newHorizontalOffset = m_origHorizOffset + (cursorLocation.X - m_origCursorLocation.X);
            double newVerticalOffset = m_origVertOffset + (cursorLocation.Y - m_origCursorLocation.Y);
            double left = newHorizontalOffset;
            double top = newVerticalOffset;
            
            // The starting left and top are overwritten here; only the clamped values reach
            // DisplayPhoto.
            CanculateNewLeftAndTop(newHorizontalOffset, newVerticalOffset, out left, out top);

            DisplayPhoto(left, top);
        }

        

        /// <summary>
        /// Picks which axes may move, judged by where the image sat at the last press, then clamps
        /// the free axes; a fixed axis keeps the image's current position.
        /// </summary>
        private void CanculateNewLeftAndTop(double newHorizontalOffset, double newVerticalOffset, out double newLeft, out double newTop)
        {
            // Image narrower than the canvas with more than 10 pixels free on each side: only
            // vertical movement is allowed. The next branch is the same test on the vertical axis.
            if (m_origHorizOffset > m_DragBlankWidth && m_origHorizOffset + m_ImageContentSize.Width < ActualWidth - m_DragBlankWidth)
            {
                newTop = GetVerOffSet(newVerticalOffset);
                newLeft = Canvas.GetLeft(ShowImage);
            }
            else if (m_origVertOffset > m_DragBlankHeight && m_origVertOffset + m_ImageContentSize.Height < this.ActualHeight - m_DragBlankHeight)
            {
                newLeft = GetHorOffSet(newHorizontalOffset);
                newTop = Canvas.GetTop(ShowImage);
            }
            else
            {
                newLeft = GetHorOffSet(newHorizontalOffset);
                newTop = GetVerOffSet(newVerticalOffset);
            }
        }


        /// <summary>
        /// Clamps left so that the left edge stays at most 10 pixels inside the canvas and the
        /// right edge reaches at least 10 pixels short of the canvas right. Example: canvas 800,
        /// content 1200 gives a range of -410 to 10; 50 becomes 10, -500 becomes -410, -200 stays.
        /// </summary>
        private double GetHorOffSet(double newHorizontalOffset)
        {
            if (newHorizontalOffset > m_DragBlankWidth)
            {
                return m_DragBlankWidth;
            }
            else if (newHorizontalOffset + m_ImageContentSize.Width < ActualWidth - m_DragBlankWidth)
            {
                return ActualWidth - m_DragBlankWidth - m_ImageContentSize.Width;
            }
            else
            {
                return newHorizontalOffset;
            }
        }

        /// <summary>
        /// Vertical counterpart of GetHorOffSet: top may be at most 10, and the bottom edge must
        /// reach at least 10 pixels short of the canvas bottom.
        /// </summary>
        private double GetVerOffSet(double newVerticalOffSet)
        {
            if (newVerticalOffSet > m_DragBlankWidth)
            {
                return m_DragBlankWidth;
            }
            else if (newVerticalOffSet + m_ImageContentSize.Height < ActualHeight - m_DragBlankHeight)
            {
                return ActualHeight - m_DragBlankHeight - m_ImageContentSize.Height;
            }
            else
            {
                return newVerticalOffSet;
            }
        }

        /// <summary>
        /// 缩放之前的操作
        /// </summary>
        /// <param name="dScale"></param>
        /// <param name="bZoomIn"></param>
        /// <returns></returns>
        protected override bool BeforeScalePhoto(double dScale, bool bZoomIn)
        {
            // Returning false rejects the step and leaves CurrentScale and the transform
            // untouched; only the bound in the zoom direction is checked.
            if (bZoomIn)
            {
                if (dScale > MaxScale)
                {
                    return false;
                }
            }
            else
            {
                if (dScale < MinScale)
                {
                    return false;
                }
            }
            // Stored before snapping, so a value within 2% of the fit scale becomes exactly the
            // fit scale, which the zoom paths then detect.
            CurrentScale = dScale;
            AdjustAdaptionScale();
            // Scale around the top-left corner; the zoom paths shift left and top themselves to
            // keep the image centred.
            m_ScaleTransform.CenterX = 0;
            m_ScaleTransform.CenterY = 0;
            m_ScaleTransform.ScaleX = CurrentScale / 100;
            m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
            return true;
        }

        /// <summary>
        /// 缩放照片之后的操作
        /// </summary>
        /// <param name="dScale"></param>
        /// <param name="bZoomIn"></param>
        protected override void DoScalePhoto(double dScale, bool bZoomIn)
        {
            // Passes CurrentScale rather than dScale, so it relies on BeforeScalePhoto having
            // accepted and stored the value.
            if (bZoomIn)
            {
                DisplayZoomInPhoto(CurrentScale);
            }
            else
            {
                DisplayZoomOutPhoto(CurrentScale);
            }
        }
               
        /// <summary>
        /// 用矩形形状将照片展现出来并传入画布
        /// </summary>
        public void DisplayPhoto()
        {
            //图片刚刚进来的时候左偏移
            double initLeft = (ActualWidth - m_ImageContentSize.Width) / 2;
            //图片刚刚进来的时候上偏移
            double initTop = (ActualHeight - m_ImageContentSize.Height) / 2;

            // The element's own size is the on-screen size divided by the scale factor, e.g.
            // 1000x750 at factor 0.25 gives 4000x3000.
            ShowImage.Width = m_ImageContentSize.Width / m_ScaleTransform.ScaleX;
            ShowImage.Height = m_ImageContentSize.Height / m_ScaleTransform.ScaleY;
            DisplayPhoto(initLeft, initTop);
        }


        /// <summary>
        /// 用当前矩形显示照片 
        /// </summary>
        public void DisplayPhoto(double left, double top)
        {
            if (left != double.NaN)
            {
                // Rounding to whole pixels keeps image and crop frame aligned on the same integer
                // position.
                left = Math.Round(left, 0);
            }
            if (top != double.NaN)
            {
                top = Math.Round(top, 0);
            }
            Canvas.SetLeft(ShowImage, left);
            Canvas.SetTop(ShowImage, top);

            // The crop frame is sized to the truncated on-screen image size and put at the image's
            // position, so it always covers exactly the visible photo.
            ClipFrame.Width = (int)m_ImageContentSize.Width;
            ClipFrame.Height = (int)m_ImageContentSize.Height;
            Canvas.SetLeft(ClipFrame, left);
            Canvas.SetTop(ClipFrame, top);

            Point cursorPoint =Mouse.GetPosition(this);
            SetCurrentCursor(cursorPoint);

            DisplayPhotoMap();

        }

        /// <summary>
        /// 显示地图控件
        /// </summary>
        public void DisplayPhotoMap()
        {
            EditShowImage image = ShowImage as EditShowImage;
            if (image == null)
            {
                return;
            }

            if (image.Source == null)
            {
                return;
            }

            // Same 20-pixel test as the mouse-down check: the map is only shown when the image is
            // too large to fit, i.e. when panning is possible.
            if (this.ActualWidth - 20 >= (int)m_ImageContentSize.Width && this.ActualHeight - 20 >= (int)m_ImageContentSize.Height)
            {
                PhotoMapControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                PhotoMapControl.Visibility = Visibility.Visible;
                // The map gets the same source, the percentage and the visible part of the image
                // (canvas size, content size and image offset) on each call.
                PhotoMapControl.SetImageSource(image.Source);
                PhotoMapControl.SetScaleText(CurrentScale);
                PhotoMapControl.CalculateRectangle(ActualWidth, ActualHeight, m_ImageContentSize.Width, 
                    m_ImageContentSize.Height, Canvas.GetLeft(ShowImage), Canvas.GetTop(ShowImage));
                // The mini-map is docked to the bottom-right corner by using its rendered size; a
                // map that was collapsed has no size yet and is laid out first.
                if (PhotoMapControl.ActualWidth == 0)
                {
                    PhotoMapControl.UpdateLayout();
                }
                double left = this.ActualWidth - PhotoMapControl.ActualWidth;
                double top = this.ActualHeight - PhotoMapControl.ActualHeight;
                Canvas.SetLeft(PhotoMapControl, left);
                Canvas.SetTop(PhotoMapControl, top);
            }
        }


        /// <summary>
        /// Snaps CurrentScale to AdaptionScale when within 2% either way, e.g. fit 25 and current
        /// 24.7 gives 25.
        /// </summary>
        private void AdjustAdaptionScale()
        {
            if (CurrentScale <= AdaptionScale * 1.02 && CurrentScale >= AdaptionScale * 0.98)
            {
                CurrentScale = AdaptionScale;
            }
        }

        /// <summary>
        /// 计算最低缩放倍数
        /// </summary>
        public void CalculateAdaptionScale(double orginWidth,double adaptionWidth)
        {          
            // Percentage from widths only: original width 4000 fitted to 780 gives 19.5.
            AdaptionScale =  adaptionWidth * 100 / orginWidth;
        }

        /// <summary>
        /// 放大照片的实现方式
        /// </summary>
        /// <param name="dCurrentScale">缩放之前倍数</param>
        private void DisplayZoomInPhoto(double dCurrentScale)
        {
            //之前展示照片的一些属性
            double newLeft = 0;
            double newTop = 0;
            //缩放倍数为原始倍数
            if (dCurrentScale == 100)
            {
                // At 100% the content size is the rotated original size, centred on the canvas.
                m_ImageContentSize = GetRotateOrginSize();
                newLeft = (ActualWidth - m_ImageContentSize.Width) / 2;
                newTop = (ActualHeight - m_ImageContentSize.Height) / 2;
                m_ScaleTransform.ScaleX = 1;
                m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
            }
            //缩放倍数等于最低倍数按原始比例展现图片
            else if (Math.Abs(AdaptionScale - dCurrentScale) < 1)
            {
                DoAdaptionScale(out newLeft, out newTop);
            }
            //缩放倍数小于最低倍数，则等比例缩小
            else if (dCurrentScale < AdaptionScale)
            {
                DoSmallAdaptionScale(out newLeft, out newTop, dCurrentScale);
            }
            //另外情况则普通缩放
            else
            {
                Size orignalSize = GetRotateOrginSize();
                // Keeps the image centre fixed: the left moves back by half the width gained.
                // Example: width 4000, factor 0.5 to 0.6, shift of -200 while the width grows from
                // 2000 to 2400.
                newLeft = Canvas.GetLeft(ShowImage) + orignalSize.Width * (m_dPreScale - m_ScaleTransform.ScaleX) / 2;
                newTop = Canvas.GetTop(ShowImage) + orignalSize.Height * (m_dPreScale - m_ScaleTransform.ScaleY) / 2;
                m_ImageContentSize.Width = orignalSize.Width * m_ScaleTransform.ScaleX;
                m_ImageContentSize.Height = orignalSize.Height * m_ScaleTransform.ScaleY;
            }
            // Saved before the guard so the next zoom step measures from this scale even when
            // display is skipped.
            m_dPreScale = m_ScaleTransform.ScaleX;
            // A NaN or infinite offset (e.g. from a zero size) is not applied, so the image keeps
            // its previous position.
            if (double.IsInfinity(newLeft) || double.IsNaN(newLeft) || double.IsNaN(newTop) || double.IsInfinity(newTop))
            {
                return;
            }
            DisplayPhoto(newLeft, newTop);
        }
        /// <summary>
        /// 捡小倍数的实现方式
        /// </summary>
        /// <param name="dCurrentScale">缩放之前倍数</param>
        private void DisplayZoomOutPhoto(double dCurrentScale)
        {
            //之前图片的一些属性
            double newLeft = 0;
            double newTop = 0;
            // Within 1 percent of the fit scale the image is fitted and centred exactly.
            if (Math.Abs(AdaptionScale - dCurrentScale) < 1)
            {
                DoAdaptionScale(out newLeft, out newTop);
            }
            else
            {
                Size orignalSize = GetRotateOrginSize();
                if (AdaptionScale < dCurrentScale)
                {
                    double deltaX = 0;
                    double deltaY = 0;
                    // Image centre at the previous factor, in canvas coordinates.
                    double preLeft = Canvas.GetLeft(ShowImage) + orignalSize.Width * m_dPreScale / 2;
                    double preTop = Canvas.GetTop(ShowImage) + orignalSize.Height * m_dPreScale / 2;
                    // Moves the centre toward the canvas centre by the share of the way from the
                    // previous scale to the fit scale. Example: previous 100, now 60, fit 20 gives
                    // (100-60)/(100-20) = 0.5, so a centre 300 pixels off moves 150.
                    deltaX = (preLeft - ActualWidth / 2) * (m_dPreScale * 100 - dCurrentScale) / (m_dPreScale * 100 - AdaptionScale);
                    deltaY = (preTop - ActualHeight / 2) * (m_dPreScale * 100 - dCurrentScale) / (m_dPreScale * 100 - AdaptionScale);
                    // The second term shifts right by half the width lost, as in zoom-in, so
                    // shrinking happens about the centre.
                    newLeft = Canvas.GetLeft(ShowImage) - deltaX - orignalSize.Width * (m_ScaleTransform.ScaleX - m_dPreScale) / 2;
                    newTop = Canvas.GetTop(ShowImage) - deltaY - orignalSize.Height * (m_ScaleTransform.ScaleY - m_dPreScale) / 2;
                    m_ImageContentSize.Height = orignalSize.Height * m_ScaleTransform.ScaleX;
                    m_ImageContentSize.Width = orignalSize.Width * m_ScaleTransform.ScaleY;
                }
                else
                {
                    // At or below the fit scale the image is always centred.
                    DoSmallAdaptionScale(out newLeft, out newTop, dCurrentScale);
                }
            }
            // Saved before the guard; a previous scale equal to the fit scale makes the share
            // above divide by zero, which the guard catches.
            m_dPreScale = m_ScaleTransform.ScaleX;
            if (double.IsInfinity(newLeft) || double.IsNaN(newLeft) || double.IsNaN(newTop) || double.IsInfinity(newTop))
            {
                return;
            }
            DisplayPhoto(newLeft, newTop);
        }


        /// <summary>
        /// 最低比例展现照片
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        private void DoAdaptionScale(out double left, out double top)
        {
            // Fits the rotated original size into the canvas less 20 pixels on each axis and
            // centres it; the factor becomes AdaptionScale / 100, not the ratio GetScaleSize
            // returned.
            Size originalSize = GetRotateOrginSize();
            PhoebeGlobalImage.GetScaleSize((uint)originalSize.Width, (uint)originalSize.Height,(uint)ActualWidth - 20, (uint)ActualHeight - 20, out m_ImageContentSize);
            left = (ActualWidth - m_ImageContentSize.Width) / 2;
            top = (ActualHeight - m_ImageContentSize.Height) / 2;
            m_ScaleTransform.ScaleX = AdaptionScale / 100;
            m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
            ShowImage.Width = m_ImageContentSize.Width / m_ScaleTransform.ScaleX;
            ShowImage.Height = m_ImageContentSize.Height / m_ScaleTransform.ScaleY;
        }

        /// <summary>
        /// 小倍数展现照片
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        private void DoSmallAdaptionScale(out double left, out double top,double dCurrentScale)
        {
            Size originalSize = GetRotateOrginSize();
            // Size below the fit scale is simply original times factor, centred; since content is
            // original times factor, the element size set here equals the rotated original size.
            m_ScaleTransform.ScaleX = dCurrentScale / 100;
            m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
            m_ImageContentSize.Height = originalSize.Height * m_ScaleTransform.ScaleY;
            m_ImageContentSize.Width = originalSize.Width * m_ScaleTransform.ScaleX;
            ShowImage.Width = m_ImageContentSize.Width / m_ScaleTransform.ScaleX;
            ShowImage.Height = m_ImageContentSize.Height / m_ScaleTransform.ScaleY;
            left = (ActualWidth - m_ImageContentSize.Width) / 2;
            top = (ActualHeight - m_ImageContentSize.Height) / 2;
        }

        
        /// <summary>
        /// 取得旋转后原始大小
        /// </summary>
        /// <returns></returns>
        public Size GetRotateOrginSize()
        {
            // Only exactly 90 and 270 swap width and height; any other angle returns the stored
            // size.
            if (RotateAngle == 90 || RotateAngle == 270)
            {
                return new Size(m_ImageOrginSize.Height, m_ImageOrginSize.Width);
            }
            return m_ImageOrginSize;
        }

        /// <summary>
        /// 当Canvas大小变化时
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            //窗口大小第一次变化时可能为空
            if(ShowImage == null)
            {
                return;
            }
            // The branch compares with the fit scale of the old canvas size; truncation to int
            // makes 19.9 against 19.2 count as equal and take the small path.
            if ((int)CurrentScale <= (int)AdaptionScale)
            {
                CanvasSizeChangedSmallAdaption(sizeInfo);

            }
            else
            {
                CanvasSizeChangedBigAdaption(sizeInfo);
            }
            // AdaptionScale is recomputed only after repositioning, then listeners are told the
            // size changed.
            CalculateAdaptionScale(sizeInfo.NewSize);               
            this.RaiseEvent(new RoutedEventArgs(PhotoEvents.CanvasSizeChangedEvent));
        }

        /// <summary>
        /// 画布大小改变小倍数展示照片
        /// </summary>
        /// <param name="sizeInfo"></param>
        private void CanvasSizeChangedSmallAdaption(SizeChangedInfo sizeInfo)
        {
            Size orignalSize = GetRotateOrginSize();
            double newLeft = 0;
            double newTop = 0;

            // At the fit scale the image is refitted to the new canvas; otherwise its size is kept
            // and only recentred.
            if ((int)CurrentScale == (int)AdaptionScale)
            {
                PhoebeGlobalImage.GetScaleSize((uint)orignalSize.Width, (uint)orignalSize.Height, (uint)sizeInfo.NewSize.Width - 20, (uint)sizeInfo.NewSize.Height - 20, out m_ImageContentSize);
            }
            newLeft = (sizeInfo.NewSize.Width - m_ImageContentSize.Width) / 2;
            newTop = (sizeInfo.NewSize.Height - m_ImageContentSize.Height) / 2;
            // Derives the percentage back from the content width, e.g. 780 of 4000 gives 19.5, so
            // CurrentScale, transform and previous scale agree.
            CurrentScale = m_ImageContentSize.Width * 100 / orignalSize.Width;
            m_ScaleTransform.ScaleX = CurrentScale / 100;
            m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
            m_dPreScale = m_ScaleTransform.ScaleX;
            DisplayPhoto(newLeft, newTop);
            if (ClipFrame.IsVisible)
            {
                // An open crop frame is asked to reset its size for the new layout through a
                // routed crop event.
                CropOperationData cropData = new CropOperationData(CropOperationEnum.ResetSize, ClipFrame.CropMode, 0, 0);
                CropEffectEventArgs eventArgs = new CropEffectEventArgs(PhotoEvents.CropEffectEvent, cropData);
                this.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// 画布大小改变大倍数展示照片
        /// </summary>
        /// <param name="sizeInfo"></param>
        private void CanvasSizeChangedBigAdaption(SizeChangedInfo sizeInfo)
        {
            double newLeft = Canvas.GetLeft(ShowImage);
            double newTop = Canvas.GetTop(ShowImage);
            // With no content size yet the position is kept as it is.
            if (m_ImageContentSize.Width > 0 && m_ImageContentSize.Height > 0)
            {
                Size orignalSize = GetRotateOrginSize();
                CurrentScale = m_ImageContentSize.Width * 100 / orignalSize.Width;
                m_ScaleTransform.ScaleX = CurrentScale / 100;
                m_ScaleTransform.ScaleY = m_ScaleTransform.ScaleX;
                m_dPreScale = m_ScaleTransform.ScaleX;
                m_ImageContentSize.Width = orignalSize.Width * m_ScaleTransform.ScaleX;
                m_ImageContentSize.Height = orignalSize.Height * m_ScaleTransform.ScaleY;
                // Per axis: content smaller than the new canvas is centred; otherwise the current
                // offset stays unless it passes the overflow limit.
                if (m_ImageContentSize.Width < sizeInfo.NewSize.Width)
                {
                    newLeft = (sizeInfo.NewSize.Width - m_ImageContentSize.Width) / 2;
                }
                else
                {
                    //x方向未完全展示
                    if (newLeft >= m_ImageContentSize.Width - sizeInfo.NewSize.Width)
                    {
                        // Example: content 1200, canvas 800, overflow 400, left 500 gives (500 -
                        // 400) / 2 = 50.
                        newLeft = (newLeft - (m_ImageContentSize.Width - sizeInfo.NewSize.Width)) / 2;
                    }
                }
                if (m_ImageContentSize.Height < sizeInfo.NewSize.Height)
                {
                    newTop = (sizeInfo.NewSize.Height - m_ImageContentSize.Height) / 2;
                }
                else
                {
                    if (newTop >= m_ImageContentSize.Height - sizeInfo.NewSize.Height)
                    {
                        newTop = (newTop - (m_ImageContentSize.Height - sizeInfo.NewSize.Height)) / 2;
                    }
                }
            }
            DisplayPhoto(newLeft, newTop);
        }

        /// <summary>
        /// 计算画布最低缩放比
        /// </summary>
        /// <param name="canvasSize"></param>
        private void CalculateAdaptionScale(Size canvasSize)
        {
            Size orignalSize = GetRotateOrginSize();
            Size adaptionSize;
            // Same fit rule as DoAdaptionScale: the rotated original fitted into the canvas less
            // 20 pixels on each axis.
            PhoebeGlobalImage.GetScaleSize((uint)orignalSize.Width, (uint)orignalSize.Height,
                (uint)canvasSize.Width - 20,
                (uint)canvasSize.Height - 20, out adaptionSize);
            CalculateAdaptionScale(orignalSize.Width, adaptionSize.Width);
        }

        /// <summary>
        /// 设置当前鼠标状态
        /// </summary>
        /// <param name="cursorPoint"></param>
        protected void SetCurrentCursor(Point cursorPoint)
        {
            // The move cursor only shows when the image overflows the canvas less 20 pixels on
            // some axis and the cursor is over the image, i.e. when a press would start a drag.
            if (m_ImageContentSize.Width > ActualWidth - 20 || m_ImageContentSize.Height > ActualHeight - 20)
            {
                double left = Canvas.GetLeft(ShowImage);
                double top = Canvas.GetTop(ShowImage);
                if (cursorPoint.X > left && cursorPoint.X < left + m_ImageContentSize.Width &&
                    cursorPoint.Y > top && cursorPoint.Y < top + m_ImageContentSize.Height)
                {
                    this.Cursor = Cursors.SizeAll;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// 输入参数前两个为地图中矩形USercontrol距它的变化量，后两个参数为矩形的宽度和高度
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <param name="rectangleWidth"></param>
        /// <param name="rectangleHeight"></param>
        public void MoveImageFromMap(double deltaX, double deltaY, double rectangleWidth, double rectangleHeight)
        {
            //使用for打包时会出现rectangle尺寸为0其他情况也无明显规律所以临时只能增加判断
            if (rectangleWidth < 1)
            {
                // Rectangle sizes below 1 are raised to 1 so the ratio below stays finite.
                rectangleWidth = 1;
            }
            if (rectangleHeight < 1)
            {
                rectangleHeight = 1;
            }
            // Converts map movement into canvas movement by the canvas-to-rectangle ratio, e.g.
            // rectangle width 80, canvas 800, delta 5 gives 50 pixels.
            double changeRateX = deltaX * ActualWidth / rectangleWidth;
            double changeRateY = deltaY * ActualHeight / rectangleHeight;
            double newLeft = Canvas.GetLeft(ShowImage) + changeRateX;
            double newTop = Canvas.GetTop(ShowImage) + changeRateY;
            // The change variables are reused to receive the clamped left and top.
            CanculateNewLeftAndTop(newLeft, newTop, out changeRateX, out changeRateY);

            DisplayPhoto(changeRateX, changeRateY);
        }
        #endregion
    }
}
