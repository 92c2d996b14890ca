/*
 * Shows a thumbnail of the edited photo in a fixed 182 by 186 canvas, together with a frame for
 * the part of the content that fits the working canvas, a scale label and a close button.
 * SetImageSource fits and centres the thumbnail. CalculateRectangle then sizes and places the
 * frame from the working canvas size, the content size and the content offset, and does nothing
 * while the inner EditPhotoMapCanvas is dragging. Dragging itself is handled by that canvas, and
 * SetDragFlag forwards to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// EditPhotoMapControl.xaml 的交互逻辑
    /// </summary>
    public partial class EditPhotoMapControl : UserControl
    {
        /// <summary>
        /// This is the fixed thumbnail area that the image is fitted into.
        /// </summary>
        private const int m_iCanvasWidth = 182;
        private const int m_iCanvasHeight = 186;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditPhotoMapControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 重新设置新的缩放倍数文本
        /// </summary>
        /// <param name="dScale">新的缩放倍数</param>
        public void SetScaleText(double dScale)
        {
            string strTip = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_EditPhotoMapControl_Scale");
            // The scale is truncated to an integer before formatting, so 1.9 shows as 1. The
            // resource string supplies the placeholder.
            PART_ScaleTextBlock.Text = String.Format(strTip, (int)dScale);
        }

        /// <summary>
        /// 设置图片缩放缩略图
        /// </summary>
        /// <param name="imageSource"></param>
        public void SetImageSource(ImageSource imageSource)
        {
            // The longer side fills the area. A 400 by 300 source gives 182 by 136.5, a 300 by 400
            // source gives 139.5 by 186, and a square source takes the width branch.
            if (imageSource.Width >= imageSource.Height)
            {
                PART_ImageMap.Width = m_iCanvasWidth;
                PART_ImageMap.Height = m_iCanvasWidth * imageSource.Height / imageSource.Width;
            }
            else
            {
                PART_ImageMap.Height = m_iCanvasHeight;
                PART_ImageMap.Width = m_iCanvasHeight * imageSource.Width / imageSource.Height;
            }
            PART_ImageMap.Source = imageSource;

            // This centres the thumbnail on the canvas size, which is fixed, so it holds also
            // before layout has run or while the map is collapsed.
            double imageLeft = (m_iCanvasWidth - PART_ImageMap.Width) / 2;
            // For example, a 182 by 136.5 thumbnail lands at left 0 and top 24.75.
            double imageTop = (m_iCanvasHeight - PART_ImageMap.Height) / 2;
            Canvas.SetLeft(PART_ImageMap, imageLeft);
            Canvas.SetTop(PART_ImageMap, imageTop);
        }

        /// <summary>
        /// 计算Rectangle的宽和高，并将其放在中心位置
        /// </summary>
        /// <param name="canvasWidth">操作画布宽度</param>
        /// <param name="canvasHeight">操作画布高度</param>
        /// <param name="imageContentWidth">图像剪切后内容的宽度</param>
        /// <param name="imageContentHeight">图像剪切后内容的高度</param>
        /// <param name="imageLeft">相对于画布，图片左边缘的偏移值</param>
        /// <param name="imageTop">相对于画布，图片上边缘的偏移值</param>
        public void CalculateRectangle(double canvasWidth, double canvasHeight, double imageContentWidth,
            double imageContentHeight, double imageLeft, double imageTop)
        {
            // Skipped while the user drags the frame, so an update from the main view does not
            // move the frame under the pointer.
            if (PART_EditPhotoMapCanvas.IsDraging)
            {
                return;
            }
            double newRectangleWidth = PART_ImageMap.Width;
            // The frame width is the visible share of the content, scaled to the thumbnail. For
            // example, a canvas of 800, content of 1600 and a thumbnail of 182 give 91. Content
            // narrower than the canvas gives the full thumbnail width.
            if (imageContentWidth >= canvasWidth)
            {
                newRectangleWidth = PART_ImageMap.Width * canvasWidth / imageContentWidth;
            }
            else
            {
                newRectangleWidth = PART_ImageMap.Width;
            }
            double newRectangleHeight = PART_ImageMap.Height;
            if (imageContentHeight >= canvasHeight)
            {
                newRectangleHeight = PART_ImageMap.Height * canvasHeight / imageContentHeight;
            }
            else
            {
                newRectangleHeight = PART_ImageMap.Height;
            }

            double newRectangleLeft = Canvas.GetLeft(PART_ImageMap);
            double newRectangleTop = Canvas.GetTop(PART_ImageMap);
            // A negative imageLeft means the content extends left past the canvas, and that hidden
            // share moves the frame right. For example, -400 of 1600 on a thumbnail 182 wide adds
            // 45.5. Zero or positive offsets keep the frame at the thumbnail's left edge.
            if (imageLeft >= 0)
            {
                newRectangleLeft = Canvas.GetLeft(PART_ImageMap);
            }
            else
            {
                newRectangleLeft += PART_ImageMap.Width * (-imageLeft / imageContentWidth);
            }

            if (imageTop >= 0)
            {
                newRectangleTop = Canvas.GetTop(PART_ImageMap);
            }
            else
            {
                newRectangleTop += PART_ImageMap.Height * (-imageTop / imageContentHeight);
            }
            // Size and position are written straight to the rectangle that EditPhotoMapCanvas
            // later drags and reads back.
            PART_EditPhotoMapRectangle.Width = newRectangleWidth;
            PART_EditPhotoMapRectangle.Height = newRectangleHeight;
            Canvas.SetLeft(PART_EditPhotoMapRectangle, newRectangleLeft);
            Canvas.SetTop(PART_EditPhotoMapRectangle, newRectangleTop);
        }

        /// <summary>
        /// 为控件添加鼠标移动时事件响应
        /// </summary>
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // The position is taken relative to the inner canvas because the frame's Left and Top
            // are canvas coordinates. This handler only sets the cursor and leaves the event
            // unhandled.
            Point cursorLocation = e.GetPosition(PART_EditPhotoMapCanvas);
            SetCurrentCursor(cursorLocation);
        }

        /// <summary>
        /// 设置鼠标响应
        /// </summary>
        /// <param name="cursorLocation">当前鼠标位置</param>
        protected void SetCurrentCursor(Point cursorLocation)
        {
            if (null == PART_EditPhotoMapRectangle)
            {
                return;
            }

            if (IsInRectangle(cursorLocation))
            {
                this.Cursor = Cursors.SizeAll;
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// 判断鼠标坐标是否在Rectangle内
        /// </summary>
        /// <param name="cursorLocation">鼠标坐标</param>
        protected bool IsInRectangle(Point cursorLocation)
        {
            double rectangleLeft = System.Windows.Controls.Canvas.GetLeft(PART_EditPhotoMapRectangle);
            double rectangleTop = System.Windows.Controls.Canvas.GetTop(PART_EditPhotoMapRectangle);
            if (cursorLocation.X > rectangleLeft && cursorLocation.X < rectangleLeft + PART_EditPhotoMapRectangle.Width
                && cursorLocation.Y > rectangleTop && cursorLocation.Y < rectangleTop + PART_EditPhotoMapRectangle.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断鼠标坐标是否在Image内
        /// </summary>
        /// <param name="cursorLocation">鼠标坐标</param>
        protected bool IsInImage(Point cursorLocation)
        {
            double imageLeft = System.Windows.Controls.Canvas.GetLeft(PART_ImageMap);
            double imageTop = System.Windows.Controls.Canvas.GetTop(PART_ImageMap);
            // This is the same strict test as IsInRectangle, applied to the thumbnail, so points
            // on its border count as outside.
            if (cursorLocation.X > imageLeft && cursorLocation.X < imageLeft + PART_ImageMap.Width
                && cursorLocation.Y > imageTop && cursorLocation.Y < imageTop + PART_ImageMap.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 关闭图片缩略图编辑界面
        /// </summary>
        private void PART_EditPhotoMapCloseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raised as the routed MapClosedEvent. The args carry null in place of a sender
            // argument.
            ClipFrameSizeChangedArgs routerEvent = new ClipFrameSizeChangedArgs(
                PhotoEvents.MapClosedEvent, /*Sender*/null);
            RaiseEvent(routerEvent);
        }

        /// <summary>
        /// 设置拖动标识
        /// </summary>
        /// <param name="bDraging">拖动标识</param>
        public void SetDragFlag(bool bDraging)
        {
            // Lets a caller end a drag from outside: false stops frame movement and releases mouse
            // capture.
            PART_EditPhotoMapCanvas.SetDragFlag(bDraging);
        }
    }
}
