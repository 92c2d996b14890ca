/*
 * Shows an interactive crop frame over an image preview and reports the crop in image pixels. The
 * frame lives in m_ClipRect in control coordinates, and ImageResolution relates it to the image
 * through the ratio control Width to image width. Mouse handlers hit-test the corners, edges and
 * interior, then resize the frame from an anchor point or move it, with an optional fixed aspect
 * ratio set through CropMode. SetClipRect is the single point that stores a new frame, raises the
 * size-changed routed event and schedules OnRender. Set ImageResolution and CropMode before
 * calling InitData or assigning ClipSize.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class PhotoClipFrame : UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Outward padding around the frame, in control units; the hit zones, border lines and
        /// handles are laid out on the frame grown by this amount on every side.
        /// </summary>
        private int m_Margin = 3;
        /// <summary>
        /// Width divided by height that aspect-locked drags keep; CropMode sets it.
        /// </summary>
        private double m_ClipRatio = 1.0;
        /// <summary>
        /// The crop frame in control coordinates, not image pixels; RealClipRect converts it to
        /// image pixels.
        /// </summary>
        private Rect m_ClipRect = new Rect(0.0, 0.0, 1.0, 1.0);
        private Size m_ImageResolution = new Size(1.0, 1.0);
        /// <summary>
        /// Last crop size in image pixels, kept by ClipSize and RaiseClipSizeChangedEvent so
        /// ResetClipSize can restore it.
        /// </summary>
        private Size m_LastClipSize = new Size(0.0, 0.0);
        /// <summary>
        /// During a resize this is the fixed anchor opposite the grabbed corner or edge; during a
        /// move it is the previous mouse position, updated on each move.
        /// </summary>
        private Point m_DragStartPoint = new Point(0.0, 0.0);
        /// <summary>
        /// Offset from the grabbed corner or edge to the click point, so the frame does not jump to
        /// the cursor when a drag starts.
        /// </summary>
        private Vector m_DragMargin = new Vector(0.0, 0.0);
        private ImageSource m_ClipFrameLT;
        private ImageSource m_ClipFrameRT;
        private ImageSource m_ClipFrameLB;
        private ImageSource m_ClipFrameRB;
        private ImageSource m_ClipFrameH;
        private ImageSource m_ClipFrameV;
        private ImageSource m_ClipFrameLineH;
        private ImageSource m_ClipFrameLineV;
        private CropMode m_CropMode;
        private bool m_IsDraging;
        private bool m_IsMoving;
        private ClipFrameDragMode m_DragMode;

        public PhotoClipFrame()
        {
            this.InitializeComponent();
            this.Background = Brushes.Transparent;
            // The hit tests and OnRender take their zone and drawing sizes from these images'
            // Width and Height, so the handle artwork also sets how large the grab areas are.
            this.m_ClipFrameLT = (ImageSource)Resources["ClipFrame_LT"];
            this.m_ClipFrameRT = (ImageSource)Resources["ClipFrame_RT"];
            this.m_ClipFrameLB = (ImageSource)Resources["ClipFrame_LB"];
            this.m_ClipFrameRB = (ImageSource)Resources["ClipFrame_RB"];
            this.m_ClipFrameH = (ImageSource)Resources["ClipFrame_H"];
            this.m_ClipFrameV = (ImageSource)Resources["ClipFrame_V"];
            this.m_ClipFrameLineH = (ImageSource)Resources["ClipFrame_LineH"];
            this.m_ClipFrameLineV = (ImageSource)Resources["ClipFrame_LineV"];
        }

        /// <summary>
        /// Sizes a centred starting frame that spans half of the image's limiting dimension. With a
        /// ratio of 1 on a 1600x900 image, 1600/900 ≈ 1.78 ≥ 1, so the frame is 450x450. With ratio
        /// 1.333 on a 900x1600 image, 0.5625 &lt; 1.333, so it is 450 wide and 337.5 high. Free
        /// crop takes half of each side, 800x450 for the first image.
        /// </summary>
        public void InitData()
        {
            if (this.m_CropMode == CropMode.FreeCrop)
            {
                this.ClipSize = new Size(this.m_ImageResolution.Width / 2.0, this.m_ImageResolution.Height / 2.0);
            }
            else 
            {
                // Desktop and the two modes tested with it leave the current frame as it is. Every
                // hit test and handle drawn by this control skips these three modes as well.
                if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
                {
                    return;
                }
                // An image that is wider than the ratio is limited by its height, so height sets
                // the size. Otherwise width sets it.
                if (this.m_ImageResolution.Width / this.m_ImageResolution.Height >= this.m_ClipRatio)
                {
                    this.ClipSize = new Size(this.m_ImageResolution.Height / 2.0 * this.m_ClipRatio, this.m_ImageResolution.Height / 2.0);
                }
                else
                {
                    this.ClipSize = new Size(this.m_ImageResolution.Width / 2.0, this.m_ImageResolution.Width / 2.0 / this.m_ClipRatio);
                }
            }
        }

        /// <summary>
        /// Rounds the image-pixel frame to whole pixels, records that rounded size as the last
        /// size, and raises ClipSizeChangedEvent. Only SetClipRect calls it, and only for resizes,
        /// so it is not called by moves or by assigning ClipSize.
        /// </summary>
        protected void RaiseClipSizeChangedEvent()
        {
            Rect realClipRect = this.RealClipRect;
            ClipSizeChangedData data = new ClipSizeChangedData();
            data.Width = (int)Math.Round(realClipRect.Width, 0);
            data.Height = (int)Math.Round(realClipRect.Height, 0);
            this.m_LastClipSize = new Size(data.Width, data.Height);
            ClipFrameSizeChangedArgs e = new ClipFrameSizeChangedArgs(PhotoEvents.ClipSizeChangedEvent, data);
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Write-only. Takes a size in image pixels, limits each side to the range 1 to the image
        /// resolution, scales it to control units and centres it in the control. Example: control
        /// 400x300 with an 800x600 image gives a scale of 0.5, so 400x300 becomes a 200x150 frame
        /// at (100,75). Passing false to SetClipRect means no size-changed event is raised.
        /// </summary>
        public Size ClipSize
        {
            set
            {
                if (value.Width > this.m_ImageResolution.Width)
                {
                    value.Width = this.m_ImageResolution.Width;
                }
                else if (value.Width < 1.0)
                {
                    value.Width = 1.0;
                }
                if (value.Height > this.m_ImageResolution.Height)
                {
                    value.Height = this.m_ImageResolution.Height;
                }
                else if (value.Height < 1.0)
                {
                    value.Height = 1.0;
                }
                double scale = this.Width / this.m_ImageResolution.Width;
                Size size = new Size(value.Width * scale / 2.0, value.Height * scale / 2.0);
                double centerX = this.Width / 2.0;
                double centerY = this.Height / 2.0;
                this.SetClipRect(new Rect(centerX - size.Width, centerY - size.Height, size.Width * 2.0, size.Height * 2.0), false);
                // Stores the clamped size, not the size the caller asked for, so ResetClipSize
                // restores a size that fits the image.
                this.m_LastClipSize = value;
            }
        }

        /// <summary>
        /// Maps the control-space frame back to image pixels by dividing by the scale, then clips
        /// it to the image bounds. Example: scale 0.5 and a frame of (100,75,200,150) give the
        /// rectangle from (200,150) to (600,450).
        /// </summary>
        public Rect RealClipRect
        {
            get
            {
                if (this.m_ImageResolution.Width == 0.0)
                {
                    return Rect.Empty;
                }
                double scale = this.Width / this.m_ImageResolution.Width;
                double x = this.m_ClipRect.Left / scale;
                double y = this.m_ClipRect.Top / scale;
                double right = x + (this.m_ClipRect.Width / scale);
                double bottom = y + (this.m_ClipRect.Height / scale);
                if (x < 0.0)
                {
                    x = 0.0;
                }
                if (y < 0.0)
                {
                    y = 0.0;
                }
                if (right > this.m_ImageResolution.Width)
                {
                    right = this.m_ImageResolution.Width;
                }
                if (bottom > this.m_ImageResolution.Height)
                {
                    bottom = this.m_ImageResolution.Height;
                }
                return new Rect(new Point(x, y), new Point(right, bottom));
            }
        }

        public Size ImageResolution
        {
            get
            {
                return this.m_ImageResolution;
            }
            set
            {
                this.m_ImageResolution = value;
                // The frame is emptied so nothing is drawn and no old control-space frame is
                // reused with the new scale. ClipSize, InitData or ResetClipSize must run before a
                // frame shows again.
                this.m_ClipRect = Rect.Empty;
            }
        }

        /// <summary>
        /// Assigning the mode it already has does nothing. Modes with no ratio branch here keep the
        /// previous ratio.
        /// </summary>
        public CropMode CropMode
        {
            get
            {
                return this.m_CropMode;
            }
            set
            {
                if (this.m_CropMode != value)
                {
                    this.m_CropMode = value;
                    if (this.m_CropMode == CropMode.FreeCrop)
                    {
                        // Zero marks free aspect; every ratio-based branch in mouse handling is
                        // skipped for FreeCrop, so nothing divides by this zero.
                        this.m_ClipRatio = 0.0;
                    }
                    else if (this.m_CropMode == CropMode.FourToThree)
                    {
                        this.m_ClipRatio = 1.3333333333333333;
                    }
                    else if (this.m_CropMode == CropMode.OneToOne)
                    {
                        this.m_ClipRatio = 1.0;
                    }
                    else if (this.m_CropMode == CropMode.SixteenToNine)
                    {
                        this.m_ClipRatio = 1.7777777777777777;
                    }
                    else if (this.m_CropMode == CropMode.ThreeToTwo)
                    {
                        this.m_ClipRatio = 1.5;
                    }
                    else if (this.m_CropMode == CropMode.OrignalScale)
                    {
                        // The ratio is taken from the resolution at this moment and is not
                        // recomputed when ImageResolution changes later. Set the resolution first.
                        this.m_ClipRatio = this.m_ImageResolution.Width / this.m_ImageResolution.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Each hit test grows the frame by m_Margin and checks for a zone the size of the handle
        /// image at one corner or along one edge. The fixed-frame modes return false, so with them
        /// only moving and double-click apply are possible.
        /// </summary>
        private bool IsEnterLT(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= rect.Left) && (position.X <= (rect.Left + this.m_ClipFrameLT.Width))) && (position.Y >= rect.Top)) && (position.Y <= (rect.Top + this.m_ClipFrameLT.Height)));
        }

        private bool IsEnterRT(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= (rect.Right - this.m_ClipFrameRT.Width)) && (position.X <= rect.Right)) && (position.Y >= rect.Top)) && (position.Y <= (rect.Top + this.m_ClipFrameLT.Height)));
        }

        private bool IsEnterLB(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= rect.Left) && (position.X <= (rect.Left + this.m_ClipFrameLT.Width))) && (position.Y >= (rect.Bottom - this.m_ClipFrameLB.Height))) && (position.Y <= rect.Bottom));
        }

        private bool IsEnterRB(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= (rect.Right - this.m_ClipFrameRB.Width)) && (position.X <= rect.Right)) && (position.Y >= (rect.Bottom - this.m_ClipFrameRB.Height))) && (position.Y <= rect.Bottom));
        }

        private bool IsEnterT(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            // The top edge zone runs between the two corner zones, with strict comparisons on both
            // ends. It is as tall as the corner image.
            return ((((position.X > (rect.Left + this.m_ClipFrameLT.Width)) && (position.X < (rect.Right - this.m_ClipFrameRT.Width))) && (position.Y >= rect.Top)) && (position.Y <= (rect.Top + this.m_ClipFrameLT.Height)));
        }

        private bool IsEnterL(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= rect.Left) && (position.X <= (rect.Left + this.m_ClipFrameRT.Width))) && (position.Y > (rect.Top + this.m_ClipFrameLT.Height))) && (position.Y < (rect.Bottom - this.m_ClipFrameLT.Height)));
        }

        private bool IsEnterR(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X >= (rect.Right - this.m_ClipFrameRT.Width)) && (position.X <= rect.Right)) && (position.Y > (rect.Top + this.m_ClipFrameRT.Height))) && (position.Y < (rect.Bottom - this.m_ClipFrameRB.Height)));
        }

        private bool IsEnterB(Point position)
        {
            if (this.m_CropMode == CropMode.Desktop || this.m_CropMode == CropMode.ZENVALORBLOG || this.m_CropMode == CropMode.POPO)
            {
                return false;
            }
            Rect rect = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            return ((((position.X > (rect.Left + this.m_ClipFrameLB.Width)) && (position.X < (rect.Right - this.m_ClipFrameRB.Width))) && (position.Y >= (rect.Bottom - this.m_ClipFrameLB.Height))) && (position.Y <= rect.Bottom));
        }

        /// <summary>
        /// The interior zone starts where the corner artwork ends: the image width less the margin,
        /// measured inward from the unpadded frame. It ignores the crop mode, so the frame can be
        /// moved in every mode.
        /// </summary>
        private bool IsEnterInside(Point position)
        {
            double inset = this.m_ClipFrameLT.Width - this.m_Margin;
            return ((((position.X > (this.m_ClipRect.Left + inset)) && (position.X < (this.m_ClipRect.Right - inset))) && (position.Y > (this.m_ClipRect.Top + inset))) && (position.Y < (this.m_ClipRect.Bottom - inset)));
        }

        /// <summary>
        /// Stores a new control-space frame and repaints, but only when it differs. The event fires
        /// only when the size changed and isRaiseEvent is true, so a pure move, or an assignment to
        /// ClipSize, does not notify listeners.
        /// </summary>
        protected void SetClipRect(Rect rect, bool isRaiseEvent)
        {
            if (rect != this.m_ClipRect)
            {
                bool sizeChanged = rect.Size != this.m_ClipRect.Size;
                this.m_ClipRect = rect;
                if (sizeChanged && isRaiseEvent)
                {
                    this.RaiseClipSizeChangedEvent();
                }
                this.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // 图像分辨率刚设置时裁剪框为空：不画
            if (this.m_ClipRect.IsEmpty)
            {
                return;
            }
            // A frame partly outside the control is clipped to the control bounds. The clipped
            // frame is written back to m_ClipRect, so this clamping persists for later hit tests
            // and drags.
            Rect rect = new Rect(0.0, 0.0, this.Width, this.Height);
            if (!rect.Contains(this.m_ClipRect))
            {
                double left = this.m_ClipRect.Left;
                double top = this.m_ClipRect.Top;
                double right = this.m_ClipRect.Right;
                double bottom = this.m_ClipRect.Bottom;
                if (left < 0.0)
                {
                    left = 0.0;
                }
                if (top < 0.0)
                {
                    top = 0.0;
                }
                if (right > this.Width)
                {
                    right = this.Width;
                }
                if (bottom > this.Height)
                {
                    bottom = this.Height;
                }
                this.m_ClipRect = new Rect(new Point(left, top), new Point(right, bottom));
            }
            Rect rectangle = new Rect(this.m_ClipRect.Left - this.m_Margin, this.m_ClipRect.Top - this.m_Margin, this.m_ClipRect.Width + (this.m_Margin * 2), this.m_ClipRect.Height + (this.m_Margin * 2));
            // Half-transparent black that dims everything outside the frame.
            SolidColorBrush brush = new SolidColorBrush(new Color() { A = 0x7f, R = 0, G = 0, B = 0 });
            // Left and top are rounded while right and bottom are truncated, so the four dimming
            // bands meet on whole coordinates.
            Rect snappedClipRect = new Rect(new Point(Math.Round(this.m_ClipRect.Left), Math.Round(this.m_ClipRect.Top)), new Point((int)this.m_ClipRect.Right, (int)this.m_ClipRect.Bottom));
            // Four bands cover the dimmed area: full-width strips above and below the frame, then
            // strips to its left and right within the frame's height.
            drawingContext.DrawRectangle(brush, null, new Rect(0.0, 0.0, this.Width, snappedClipRect.Top));
            drawingContext.DrawRectangle(brush, null, new Rect(0.0, snappedClipRect.Bottom, this.Width, this.Height - snappedClipRect.Bottom));
            drawingContext.DrawRectangle(brush, null, new Rect(0.0, snappedClipRect.Top, snappedClipRect.Left, snappedClipRect.Height));
            drawingContext.DrawRectangle(brush, null, new Rect(snappedClipRect.Right, snappedClipRect.Top, this.Width - snappedClipRect.Right, snappedClipRect.Height));
            // Border lines are drawn on the padded rectangle, so they sit m_Margin outside the
            // crop area.
            drawingContext.DrawImage(this.m_ClipFrameLineH, new Rect(this.m_ClipRect.Left, rectangle.Top, this.m_ClipRect.Width, this.m_ClipFrameLineH.Height));
            drawingContext.DrawImage(this.m_ClipFrameLineH, new Rect(this.m_ClipRect.Left, rectangle.Bottom - this.m_ClipFrameLineH.Height, this.m_ClipRect.Width, this.m_ClipFrameLineH.Height));
            drawingContext.DrawImage(this.m_ClipFrameLineV, new Rect(rectangle.Left, this.m_ClipRect.Top, this.m_ClipFrameLineV.Width, this.m_ClipRect.Height));
            drawingContext.DrawImage(this.m_ClipFrameLineV, new Rect(rectangle.Right - this.m_ClipFrameLineV.Width, this.m_ClipRect.Top, this.m_ClipFrameLineV.Width, this.m_ClipRect.Height));
            if (((this.m_CropMode != CropMode.Desktop) && (this.m_CropMode != CropMode.ZENVALORBLOG)) && (this.m_CropMode != CropMode.POPO))
            {
                drawingContext.DrawImage(this.m_ClipFrameLT, new Rect(rectangle.Left, rectangle.Top, this.m_ClipFrameLT.Width, this.m_ClipFrameLT.Height));
                drawingContext.DrawImage(this.m_ClipFrameRT, new Rect(rectangle.Right - this.m_ClipFrameRT.Width, rectangle.Top, this.m_ClipFrameRT.Width, this.m_ClipFrameRT.Height));
                drawingContext.DrawImage(this.m_ClipFrameLB, new Rect(rectangle.Left, rectangle.Bottom - this.m_ClipFrameLB.Height, this.m_ClipFrameLB.Width, this.m_ClipFrameLB.Height));
                drawingContext.DrawImage(this.m_ClipFrameRB, new Rect(rectangle.Right - this.m_ClipFrameRB.Width, rectangle.Bottom - this.m_ClipFrameRB.Height, this.m_ClipFrameRB.Width, this.m_ClipFrameRB.Height));
                // The mid-edge handles are drawn only when the padded frame is more than 21 units
                // wide or tall. This keeps them from covering the corner handles on a small frame.
                if (rectangle.Width > 21.0)
                {
                    double handleOffsetX = (rectangle.Width / 2.0) - (this.m_ClipFrameH.Width / 2.0);
                    handleOffsetX = Math.Round(handleOffsetX, 0);
                    drawingContext.DrawImage(this.m_ClipFrameH, new Rect(rectangle.Left + handleOffsetX, rectangle.Top, this.m_ClipFrameH.Width, this.m_ClipFrameH.Height));
                    drawingContext.DrawImage(this.m_ClipFrameH, new Rect(rectangle.Left + handleOffsetX, rectangle.Bottom - this.m_ClipFrameH.Height, this.m_ClipFrameH.Width, this.m_ClipFrameH.Height));
                }
                if (rectangle.Height > 21.0)
                {
                    double handleOffsetY = (rectangle.Height / 2.0) - (this.m_ClipFrameH.Height / 2.0);
                    handleOffsetY = Math.Round(handleOffsetY, 0);
                    drawingContext.DrawImage(this.m_ClipFrameV, new Rect(rectangle.Left, rectangle.Top + handleOffsetY, this.m_ClipFrameV.Width, this.m_ClipFrameV.Height));
                    drawingContext.DrawImage(this.m_ClipFrameV, new Rect(rectangle.Right - this.m_ClipFrameV.Width, rectangle.Top + handleOffsetY, this.m_ClipFrameV.Width, this.m_ClipFrameV.Height));
                }
            }
            // The label shows the crop size in image pixels, not control units.
            Size realClipSize = this.RealClipRect.Size;
            Color color = new Color() { A = 0xff, R = 0x2a, G = 0xbb, B = 0xff };
            // The label goes above the frame when there are more than 14 units of room, otherwise
            // below it when there is room at the bottom. If neither fits, no label is drawn.
            if (rectangle.Top > 14.0)
            {
                // The culture is fixed, so the label is formatted the same way whatever the user's
                // locale is.
                FormattedText text = new FormattedText(string.Format("{0} x {1}", Math.Round(realClipSize.Width, 0), Math.Round(realClipSize.Height, 0)), CultureInfo.GetCultureInfo("zh-cn"), FlowDirection.LeftToRight, new Typeface("arial"), 12.0, new SolidColorBrush(color));
                drawingContext.DrawText(text, new Point(rectangle.Left + 7.0, rectangle.Top - 14.0));
            }
            else if (rectangle.Bottom < (this.Height - 14.0))
            {
                FormattedText text = new FormattedText(string.Format("{0} x {1}", Math.Round(realClipSize.Width, 0), Math.Round(realClipSize.Height, 0)), CultureInfo.GetCultureInfo("zh-cn"), FlowDirection.LeftToRight, new Typeface("arial"), 12.0, new SolidColorBrush(color));
                drawingContext.DrawText(text, new Point(rectangle.Left + 7.0, rectangle.Bottom + 2.0));
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(this);
            // A double click inside the frame raises CropEffectEvent with Apply and the current
            // mode. The two zeros are passed as they are.
            if (e.ClickCount == 2)
            {
                if (this.IsEnterInside(position))
                {
                    CropOperationData data = new CropOperationData(CropOperationEnum.Apply, this.m_CropMode, 0, 0);
                    CropEffectEventArgs cropArgs = new CropEffectEventArgs(PhotoEvents.CropEffectEvent, data);
                    this.RaiseEvent(cropArgs);
                }
            }
            else if (e.ClickCount == 1)
            {
                // Corners are tested before edges and the interior, in this order, so a corner
                // wins wherever zones overlap, for example on a narrow frame. The anchor is always
                // the corner or edge opposite the grabbed one.
                if (this.IsEnterRB(position))
                {
                    this.m_DragMargin = position - this.m_ClipRect.BottomRight;
                    this.m_DragMode = ClipFrameDragMode.RB;
                    this.m_DragStartPoint = this.m_ClipRect.TopLeft;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterLT(position))
                {
                    this.m_DragMargin = position - this.m_ClipRect.TopLeft;
                    this.m_DragMode = ClipFrameDragMode.LT;
                    this.m_DragStartPoint = this.m_ClipRect.BottomRight;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterLB(position))
                {
                    this.m_DragMargin = position - this.m_ClipRect.BottomLeft;
                    this.m_DragMode = ClipFrameDragMode.LB;
                    this.m_DragStartPoint = this.m_ClipRect.TopRight;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterRT(position))
                {
                    this.m_DragMargin = position - this.m_ClipRect.TopRight;
                    this.m_DragMode = ClipFrameDragMode.RT;
                    this.m_DragStartPoint = this.m_ClipRect.BottomLeft;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterT(position))
                {
                    // Edge drags record only the offset along the axis they move, so the other
                    // coordinate of the mouse has no effect on the margin.
                    this.m_DragMargin = new Vector(0.0, position.Y - this.m_ClipRect.Top);
                    this.m_DragMode = ClipFrameDragMode.T;
                    this.m_DragStartPoint = this.m_ClipRect.BottomLeft;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterB(position))
                {
                    this.m_DragMargin = new Vector(0.0, position.Y - this.m_ClipRect.Bottom);
                    this.m_DragMode = ClipFrameDragMode.B;
                    this.m_DragStartPoint = this.m_ClipRect.TopLeft;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterL(position))
                {
                    this.m_DragMargin = new Vector(position.X - this.m_ClipRect.Left, 0.0);
                    this.m_DragMode = ClipFrameDragMode.L;
                    this.m_DragStartPoint = this.m_ClipRect.TopRight;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterR(position))
                {
                    this.m_DragMargin = new Vector(position.X - this.m_ClipRect.Right, 0.0);
                    this.m_DragMode = ClipFrameDragMode.R;
                    this.m_DragStartPoint = this.m_ClipRect.TopLeft;
                    this.m_IsDraging = true;
                    this.CaptureMouse();
                }
                else if (this.IsEnterInside(position))
                {
                    // A move has no fixed anchor. The start point is replaced by the current mouse
                    // position on every mouse move.
                    this.m_DragStartPoint = position;
                    this.m_IsMoving = true;
                    this.CaptureMouse();
                }
            }
            // Marking the event handled keeps the press from reaching the preview content
            // underneath.
            e.Handled = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releases the capture taken in the button-down handler and clears the drag state, so
            // plain hovering decides the cursor again.
            if (this.m_IsDraging)
            {
                this.ReleaseMouseCapture();
                this.m_IsDraging = false;
                this.m_DragMode = ClipFrameDragMode.NULL;
            }
            if (this.m_IsMoving)
            {
                this.ReleaseMouseCapture();
                this.m_IsMoving = false;
            }
            // The release is left unhandled so other handlers still see the button-up.
            e.Handled = false;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            // While no drag is active, only the cursor is updated, using the same priority as the
            // button-down handler: diagonal corners, then edges, then the interior.
            if (!this.m_IsDraging && !this.m_IsMoving)
            {
                if (this.IsEnterLT(position) || this.IsEnterRB(position))
                {
                    this.Cursor = Cursors.SizeNWSE;
                }
                else if (this.IsEnterRT(position) || this.IsEnterLB(position))
                {
                    this.Cursor = Cursors.SizeNESW;
                }
                else if (this.IsEnterT(position) || this.IsEnterB(position))
                {
                    this.Cursor = Cursors.SizeNS;
                }
                else if (this.IsEnterL(position) || this.IsEnterR(position))
                {
                    this.Cursor = Cursors.SizeWE;
                }
                else if (this.IsEnterInside(position))
                {
                    this.Cursor = Cursors.SizeAll;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
                e.Handled = true;
            }
            else if (this.m_IsDraging)
            {
                // Removing the grab offset gives where the grabbed corner or edge should be. It is
                // then clamped to the control bounds.
                Point draggedPoint = position - this.m_DragMargin;
                if (draggedPoint.X < 0.0)
                {
                    draggedPoint.X = 0.0;
                }
                if (draggedPoint.X > this.Width)
                {
                    draggedPoint.X = this.Width;
                }
                if (draggedPoint.Y < 0.0)
                {
                    draggedPoint.Y = 0.0;
                }
                if (draggedPoint.Y > this.Height)
                {
                    draggedPoint.Y = this.Height;
                }
                // Corner drags in free crop span the anchor and the dragged point. A Rect built
                // from two points normalises itself, so dragging past the anchor flips the frame
                // instead of making a negative size.
                if (((this.m_DragMode == ClipFrameDragMode.LB) || (this.m_DragMode == ClipFrameDragMode.LT)) || ((this.m_DragMode == ClipFrameDragMode.RB) || (this.m_DragMode == ClipFrameDragMode.RT)))
                {
                    if (this.m_CropMode == CropMode.FreeCrop)
                    {
                        this.SetClipRect(new Rect(this.m_DragStartPoint, draggedPoint), true);
                    }
                    else
                    {
                        double deltaX = draggedPoint.X - this.m_DragStartPoint.X;
                        double deltaY = draggedPoint.Y - this.m_DragStartPoint.Y;
                        // A zero delta becomes 1 so the ratio deltaX/deltaY below never divides by
                        // zero.
                        if (deltaX == 0.0)
                        {
                            deltaX = 1.0;
                        }
                        if (deltaY == 0.0)
                        {
                            deltaY = 1.0;
                        }
                        // The axis that asks for the smaller frame wins, and the other is derived
                        // from it, keeping the sign so the direction away from the anchor stays
                        // the same. Example with ratio 1.5, anchor (100,100), point (250,180):
                        // 150/80 = 1.875 > 1.5, so deltaX becomes 80×1.5 = 120 and the frame is
                        // 120x80. With point (190,180): 90/80 ≤ 1.5, so deltaY becomes 90/1.5 =
                        // 60.
                        if ((Math.Abs(deltaX / deltaY) <= this.m_ClipRatio))
                        {
                            if (deltaY < 0.0)
                            {
                                deltaY = 0.0 - Math.Abs(deltaX / this.m_ClipRatio);
                            }
                            else
                            {
                                deltaY = Math.Abs(deltaX / this.m_ClipRatio);
                            }
                        }
                        else if (deltaX < 0.0)
                        {
                            deltaX = 0.0 - Math.Abs(deltaY * this.m_ClipRatio);
                        }
                        else
                        {
                            deltaX = Math.Abs(deltaY * this.m_ClipRatio);
                        }
                        this.SetClipRect(new Rect(this.m_DragStartPoint, new Point(this.m_DragStartPoint.X + deltaX, this.m_DragStartPoint.Y + deltaY)), true);
                    }
                }
                else if (this.m_CropMode == CropMode.FreeCrop)
                {
                    // Free-crop edge drags keep the current width, or height, and move only the
                    // dragged edge. The anchor is the opposite edge's corner.
                    if ((this.m_DragMode == ClipFrameDragMode.T) || (this.m_DragMode == ClipFrameDragMode.B))
                    {
                        this.SetClipRect(new Rect(this.m_DragStartPoint, new Point(this.m_DragStartPoint.X + this.m_ClipRect.Width, draggedPoint.Y)), true);
                    }
                    else
                    {
                        this.SetClipRect(new Rect(this.m_DragStartPoint, new Point(draggedPoint.X, this.m_DragStartPoint.Y + this.m_ClipRect.Height)), true);
                    }
                }
                else
                {
                    // Aspect-locked edge drags derive the other side from the moved one, growing
                    // right or down from the anchor corner. For a top edge (anchor BottomLeft),
                    // moving up 40 units at ratio 1.5 gives a negative Y delta, so deltaX = +60
                    // and the frame widens to the right. A left-edge drag (anchor TopRight)
                    // likewise extends downward.
                    Rect newClipRect = Rect.Empty;
                    if (this.m_DragMode == ClipFrameDragMode.B)
                    {
                        double deltaX = (draggedPoint.Y - this.m_DragStartPoint.Y) * this.m_ClipRatio;
                        newClipRect = new Rect(this.m_DragStartPoint, new Point(this.m_DragStartPoint.X + deltaX, draggedPoint.Y));
                    }
                    else if (this.m_DragMode == ClipFrameDragMode.T)
                    {
                        double deltaX = 0.0 - ((draggedPoint.Y - this.m_DragStartPoint.Y) * this.m_ClipRatio);
                        newClipRect = new Rect(this.m_DragStartPoint, new Point(this.m_DragStartPoint.X + deltaX, draggedPoint.Y));
                    }
                    else if (this.m_DragMode == ClipFrameDragMode.R)
                    {
                        double deltaY = (draggedPoint.X - this.m_DragStartPoint.X) / this.m_ClipRatio;
                        newClipRect = new Rect(this.m_DragStartPoint, new Point(draggedPoint.X, this.m_DragStartPoint.Y + deltaY));
                    }
                    else
                    {
                        double deltaY = 0.0 - ((draggedPoint.X - this.m_DragStartPoint.X) / this.m_ClipRatio);
                        newClipRect = new Rect(this.m_DragStartPoint, new Point(draggedPoint.X, this.m_DragStartPoint.Y + deltaY));
                    }
                    // When the derived frame crosses one control edge, it is rebuilt flush with
                    // that edge, with the other side recomputed from the ratio. The vertical side
                    // of the anchor is kept when the drag runs upward. These checks form an
                    // else-if chain, so only the first boundary crossed is corrected on a given
                    // move.
                    if (newClipRect.Left < 0.0)
                    {
                        if (draggedPoint.Y >= this.m_DragStartPoint.Y)
                        {
                            // Flush with the left edge: the width becomes the old right edge, and
                            // the height is that width divided by the ratio.
                            newClipRect = new Rect(0.0, newClipRect.Top, newClipRect.Right, newClipRect.Right / this.m_ClipRatio);
                        }
                        else
                        {
                            // Dragging upward: the frame's bottom stays on the anchor's Y, and its
                            // top is placed above it.
                            newClipRect = new Rect(0.0, this.m_DragStartPoint.Y - (newClipRect.Right / this.m_ClipRatio), newClipRect.Right, newClipRect.Right / this.m_ClipRatio);
                        }
                    }
                    else if (newClipRect.Right > this.Width)
                    {
                        if (draggedPoint.Y >= this.m_DragStartPoint.Y)
                        {
                            newClipRect = new Rect(newClipRect.Left, newClipRect.Top, this.Width - newClipRect.Left, (this.Width - newClipRect.Left) / this.m_ClipRatio);
                        }
                        else
                        {
                            newClipRect = new Rect(newClipRect.Left, this.m_DragStartPoint.Y - ((this.Width - newClipRect.Left) / this.m_ClipRatio), this.Width - newClipRect.Left, (this.Width - newClipRect.Left) / this.m_ClipRatio);
                        }
                    }
                    else if (newClipRect.Top < 0.0)
                    {
                        if (draggedPoint.X >= this.m_DragStartPoint.X)
                        {
                            // Flush with the top: the height becomes the old bottom, and the width
                            // is that height times the ratio.
                            newClipRect = new Rect(newClipRect.Left, 0.0, newClipRect.Bottom * this.m_ClipRatio, newClipRect.Bottom);
                        }
                        else
                        {
                            // Dragging left: the right edge is kept, and the left edge is pulled
                            // in to match the new width.
                            newClipRect = new Rect(newClipRect.Right - (newClipRect.Bottom * this.m_ClipRatio), 0.0, newClipRect.Bottom * this.m_ClipRatio, newClipRect.Bottom);
                        }
                    }
                    else if (newClipRect.Bottom > this.Height)
                    {
                        if (draggedPoint.X >= this.m_DragStartPoint.X)
                        {
                            newClipRect = new Rect(newClipRect.Left, newClipRect.Top, (this.Height - newClipRect.Top) * this.m_ClipRatio, this.Height - newClipRect.Top);
                        }
                        else
                        {
                            newClipRect = new Rect(newClipRect.Right - ((this.Height - newClipRect.Top) * this.m_ClipRatio), newClipRect.Top, (this.Height - newClipRect.Top) * this.m_ClipRatio, this.Height - newClipRect.Top);
                        }
                    }
                    if (newClipRect != Rect.Empty)
                    {
                        this.SetClipRect(newClipRect, true);
                    }
                }
                e.Handled = true;
            }
            else if (this.m_IsMoving)
            {
                // Shifts the frame by the mouse delta since the last event, then slides it back
                // inside the control without changing its size.
                Vector vector = position - this.m_DragStartPoint;
                this.m_DragStartPoint = position;
                if ((vector.X != 0.0) || (vector.Y != 0.0))
                {
                    Rect rect = new Rect(this.m_ClipRect.Left + vector.X, this.m_ClipRect.Top + vector.Y, this.m_ClipRect.Width, this.m_ClipRect.Height);
                    if (rect.Left < 0.0)
                    {
                        rect = new Rect(0.0, rect.Top, rect.Width, rect.Height);
                    }
                    else if (rect.Right > this.Width)
                    {
                        rect = new Rect(this.Width - rect.Width, rect.Top, rect.Width, rect.Height);
                    }
                    if (rect.Top < 0.0)
                    {
                        rect = new Rect(rect.Left, 0.0, rect.Width, rect.Height);
                    }
                    else if (rect.Bottom > this.Height)
                    {
                        rect = new Rect(rect.Left, this.Height - rect.Height, rect.Width, rect.Height);
                    }
                    // Moves keep the size, so no size-changed event is requested.
                    this.SetClipRect(rect, false);
                }
            }
        }

        /// <summary>
        /// Re-centres the frame at the last known image-pixel size, for example after the control
        /// or scale changes. Clearing m_ClipRect first ensures SetClipRect sees a difference and
        /// repaints even when the new frame matches the old one.
        /// </summary>
        public void ResetClipSize()
        {
            this.m_ClipRect = Rect.Empty;
            if (!this.m_LastClipSize.IsEmpty)
            {
                this.ClipSize = this.m_LastClipSize;
            }
            else
            {
                this.ClipSize = this.RealClipRect.Size;
            }
        }
    }
}
