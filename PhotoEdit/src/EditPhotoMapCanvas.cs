/*
 * Lets the user drag a frame rectangle across a thumbnail image and reports each move as a routed
 * event. A left press inside the frame records the frame's corner and the pointer's offset within
 * it, and sets the drag flag. Each later move captures the mouse, clamps the pointer and the frame
 * to the image, raises MapRectangleMovedEvent with the step moved, and repositions the frame.
 * Releasing the button or calling SetDragFlag(false) ends the drag and releases capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑界面缩略图Canvas
    /// </summary>
    public class EditPhotoMapCanvas : PhoebeCanvasBase
    {
        private bool m_bDraging; // 鼠标拖动标识
        /// <summary>
        /// Updated after every move, so each event's offset is the step since the previous move,
        /// not since the press.
        /// </summary>
        private Point m_OrginLeftAndTop; // 鼠标左键按下时，拖动框左上顶点的坐标值
        // 横向上鼠标点到拖动框内头一个点的长度
        private double PointInRectangleWidth = 0.0;
        // 纵向上鼠标点到拖动框内头一个点的长度
        private double PintInRectangleHeight = 0.0;
        private object dragLock = new object();

        private Image m_MapImage;
        public Image MapImage
        {
            get
            {
                // Looked up by name once and cached. If the name is not found, null is returned
                // and the lookup is retried on the next access.
                if (m_MapImage == null)
                {
                    m_MapImage = this.FindName("PART_ImageMap") as Image;
                }
                return m_MapImage;
            }
        }
        private Rectangle m_MapRectangle;
        public Rectangle MapRectangle
        {
            get
            {
                if (m_MapRectangle == null)
                {
                    m_MapRectangle = this.FindName("PART_EditPhotoMapRectangle") as Rectangle;
                }
                return m_MapRectangle;
            }
        }

        public bool IsDraging
        {
            get { return m_bDraging; }
        }

        /// <summary>
        /// 鼠标左键点击事件响应函数
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point canvasPoint = e.GetPosition(this);
            
            // 如果不是在拖动矩形上，不响应鼠标左键点击事件
            if (!IsInRectangle(canvasPoint))
            {
                // Presses outside the frame are also marked handled, so they start no drag and are
                // not passed on to elements inside the canvas.
                e.Handled = true;
                return;
            }

            m_OrginLeftAndTop.X = Canvas.GetLeft(MapRectangle);
            m_OrginLeftAndTop.Y = Canvas.GetTop(MapRectangle);
            // The pointer's offset inside the frame is kept so the frame does not jump to put its
            // corner under the pointer. For example, a frame at left 50 with a press at x 60 gives
            // 10.
            PointInRectangleWidth = canvasPoint.X - m_OrginLeftAndTop.X;
            PintInRectangleHeight = canvasPoint.Y - m_OrginLeftAndTop.Y;
            m_bDraging = true;
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标左键移动事件响应函数
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            lock (dragLock)
            {
                Point canvasPoint = e.GetPosition(this);
                // 处理鼠标在不同位置时候，光标响应问题
                SetCurrentCursor(canvasPoint);

                if (!m_bDraging)
                {
                    return;
                }

                // Capture is taken on every move while dragging, so moves outside the canvas still
                // arrive. It is released on button up or by SetDragFlag.
                this.CaptureMouse();

                // Image左，上边界
                var leftPositionMargin = Canvas.GetLeft(MapImage);
                var topPositionMargin = Canvas.GetTop(MapImage);

                // 限制鼠标的横纵向坐标的取值范围
                if (canvasPoint.X <= leftPositionMargin)
                {
                    canvasPoint.X = leftPositionMargin;
                }
                else if (canvasPoint.X >= leftPositionMargin + MapImage.Width)
                {
                    canvasPoint.X = leftPositionMargin + MapImage.Width;
                }

                if (canvasPoint.Y <= topPositionMargin)
                {
                    canvasPoint.Y = topPositionMargin;
                }
                else if (canvasPoint.Y >= topPositionMargin + MapImage.Height)
                {
                    canvasPoint.Y = topPositionMargin + MapImage.Height;
                }

                // 根据鼠标在小方框内的位置，计算方框的左、上边界最小坐标值
                var newRecLeft = canvasPoint.X - PointInRectangleWidth;
                // The frame follows the pointer at the stored grab offset. For example, a pointer
                // clamped to 75 with an offset of 10 gives a new left of 65.
                var newRecTop = canvasPoint.Y - PintInRectangleHeight;

                // 对计算出的新的方框边界坐标值再次做特殊处理
                if (newRecLeft <= leftPositionMargin)
                {
                    newRecLeft = leftPositionMargin;
                }
                else if (newRecLeft + MapRectangle.Width >= leftPositionMargin + MapImage.Width)
                {
                    // Keeps the frame wholly on the image. With an image left of 10, a width of
                    // 182 and a frame width of 50, a left of 150 would end at 200, past 192, so
                    // the left becomes 142.
                    newRecLeft = leftPositionMargin + MapImage.Width - MapRectangle.Width;
                }

                if (newRecTop <= topPositionMargin)
                {
                    newRecTop = topPositionMargin;
                }
                else if (newRecTop + MapRectangle.Height >= topPositionMargin + MapImage.Height)
                {
                    newRecTop = topPositionMargin + MapImage.Height - MapRectangle.Height;
                }

                // Offsets are the negated step. A frame left moving from 50 to 65 gives offsetLeft
                // -15.
                var offsetLeft = -(newRecLeft - m_OrginLeftAndTop.X);
                var offsetTop = -(newRecTop - m_OrginLeftAndTop.Y);
                // The event carries the step and the frame size. It is raised before the stored
                // origin and the frame position are updated.
                MapRectangleMovedArgs routerEvent = new MapRectangleMovedArgs(
                    PhotoEvents.MapRectangleMovedEvent, offsetLeft, offsetTop,
                    MapRectangle.Width, MapRectangle.Height);
                RaiseEvent(routerEvent);

                m_OrginLeftAndTop.Y = newRecTop;
                m_OrginLeftAndTop.X = newRecLeft;
                Canvas.SetLeft(MapRectangle, newRecLeft);
                Canvas.SetTop(MapRectangle, newRecTop);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 鼠标左键按键抬起
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Button up ends the drag and releases capture but, unlike the press, is not marked
            // handled.
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }

            if (m_bDraging)
            {
                SetDragFlag(false);
            }
        }

        /// <summary>
        /// 设置鼠标响应
        /// </summary>
        /// <param name="cursorLocation">当前鼠标位置</param>
        protected void SetCurrentCursor(Point cursorLocation)
        {
            if (null == MapRectangle)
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
            double rectangleLeft = System.Windows.Controls.Canvas.GetLeft(MapRectangle);
            double rectangleTop = System.Windows.Controls.Canvas.GetTop(MapRectangle);
            // The comparisons are strict, so points on the frame's border count as outside and a
            // press exactly on the edge starts no drag.
            if (cursorLocation.X > rectangleLeft && cursorLocation.X < rectangleLeft + MapRectangle.Width
                && cursorLocation.Y > rectangleTop && cursorLocation.Y < rectangleTop + MapRectangle.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置拖动标识
        /// </summary>
        /// <param name="bDraging">拖动标识</param>
        public void SetDragFlag(bool bDraging)
        {
            // Passing true sets the flag without recording a new origin, so the next move measures
            // from the last stored corner and grab offset.
            m_bDraging = bDraging;
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }
        }
    }
}
