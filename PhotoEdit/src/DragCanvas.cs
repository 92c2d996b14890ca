/*
 * Lets the user drag a child of this canvas with the left mouse button while keeping it covering a
 * frame centred in the canvas. The frame's size comes from the photo ruler. Mouse-down finds the
 * child under the click and records the cursor position and the child's starting offset.
 * Mouse-move adds the cursor's movement to that offset and, unless dragging out of view is
 * allowed, clamps the result so no edge of the element moves inside the frame. Mouse-up ends the
 * drag. The frame's width and height swap when the rotation is not a multiple of 180 degrees.
 */
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
  public class DragCanvas : PhoebeCanvasBase
  {
    /// <summary>
    /// True when the element is positioned by Canvas.Left rather than Canvas.Right; when false,
    /// cursor movement is subtracted from the offset.
    /// </summary>
    private bool modifyLeftOffset;
    private bool modifyTopOffset;
    /// <summary>
    /// Only Width and Height are used, as the size of the centred frame the dragged element must
    /// keep covering.
    /// </summary>
    public Rect m_relativetoCanvasRect;
    public PhotoRuly m_photoRuly = new PhotoRuly(PhotoSize.PHOTO4, 30.0, 80.0, true);

    public DragCanvas()
    {
      this.m_relativetoCanvasRect.Width = this.m_photoRuly.Width;
      this.m_relativetoCanvasRect.Height = this.m_photoRuly.Height;
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);
      // A quarter turn swaps the frame's sides; for example, 90 % 180 is 90, so a 30×80 ruler
      // gives an 80×30 frame.
      if (this.m_RotateTransform.Angle % 180.0 == 0.0)
      {
        this.m_relativetoCanvasRect.Height = this.m_photoRuly.Height;
        this.m_relativetoCanvasRect.Width = this.m_photoRuly.Width;
      }
      else if (this.m_RotateTransform.Angle % 180.0 != 0.0)
      {
        this.m_relativetoCanvasRect.Width = this.m_photoRuly.Height;
        this.m_relativetoCanvasRect.Height = this.m_photoRuly.Width;
      }
      // Reset before the hit test, so a click that finds no child leaves no drag running.
      this.m_isDragInProgress = false;
      this.m_origCursorLocation = e.GetPosition(this);
      this.ElementBeingDragged = this.FindCanvasChild(e.Source as DependencyObject);
      if (this.ElementBeingDragged == null)
        return;
      double left = Canvas.GetLeft(this.ElementBeingDragged);
      double right = Canvas.GetRight(this.ElementBeingDragged);
      double top = Canvas.GetTop(this.ElementBeingDragged);
      double bottom = Canvas.GetBottom(this.ElementBeingDragged);
      // Each axis keeps the anchor the element already uses: Left or Top if set, otherwise Right
      // or Bottom.
      this.m_origHorizOffset = DragCanvas.ResolveOffset(left, right, out this.modifyLeftOffset);
      this.m_origVertOffset = DragCanvas.ResolveOffset(top, bottom, out this.modifyTopOffset);
      e.Handled = true;
      this.m_isDragInProgress = true;
    }

    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
      base.OnPreviewMouseMove(e);
      if (this.ElementBeingDragged == null || !this.m_isDragInProgress)
        return;
      Point position = e.GetPosition(this);
      // For an element anchored by Right at 50, moving the cursor 20 pixels right gives Right 30,
      // so the element follows the cursor.
      double newHorizOffset = !this.modifyLeftOffset ? this.m_origHorizOffset - (position.X - this.m_origCursorLocation.X) : this.m_origHorizOffset + (position.X - this.m_origCursorLocation.X);
      double newVertOffset = !this.modifyTopOffset ? this.m_origVertOffset - (position.Y - this.m_origCursorLocation.Y) : this.m_origVertOffset + (position.Y - this.m_origCursorLocation.Y);
      if (!this.AllowDragOutOfView)
      {
        // The rect is always in left/top coordinates, whichever anchor the element uses.
        Rect rect = this.CalculateDragElementRect(newHorizOffset, newVertOffset);
        // True when the element's right edge sits left of the frame's right edge; the clamp then
        // lines those edges up. For example, with a canvas width of 400 and a frame width of 200,
        // the frame edges are at 100 and 300.
        bool rightEdgeInsideFrame = this.Width - rect.Width - rect.X > this.Width / 2.0 - this.m_relativetoCanvasRect.Width / 2.0;
        bool leftEdgeInsideFrame = rect.X > this.Width / 2.0 - this.m_relativetoCanvasRect.Width / 2.0;
        if (rightEdgeInsideFrame)
          newHorizOffset = this.Width / 2.0 + this.m_relativetoCanvasRect.Width / 2.0 - rect.Width;
        else if (leftEdgeInsideFrame)
          newHorizOffset = this.Width / 2.0 - this.m_relativetoCanvasRect.Width / 2.0;
        // The clamped value is a left position; an element anchored by Right gets it as its offset.
        if ((rightEdgeInsideFrame || leftEdgeInsideFrame) && !this.modifyLeftOffset)
          newHorizOffset = this.ActualWidth - newHorizOffset - rect.Width;
        bool topEdgeInsideFrame = rect.Y > this.Height / 2.0 - this.m_relativetoCanvasRect.Height / 2.0;
        bool bottomEdgeInsideFrame = rect.Y + rect.Height < this.Height / 2.0 + this.m_relativetoCanvasRect.Height / 2.0;
        if (topEdgeInsideFrame)
          newVertOffset = this.Height / 2.0 - this.m_relativetoCanvasRect.Height / 2.0;
        else if (bottomEdgeInsideFrame)
          newVertOffset = this.Height / 2.0 + this.m_relativetoCanvasRect.Height / 2.0 - rect.Height;
        if ((topEdgeInsideFrame || bottomEdgeInsideFrame) && !this.modifyTopOffset)
          newVertOffset = this.ActualHeight - newVertOffset - rect.Height;
      }
      if (this.modifyLeftOffset)
        Canvas.SetLeft(this.ElementBeingDragged, newHorizOffset);
      else
        Canvas.SetRight(this.ElementBeingDragged, newHorizOffset);
      if (this.modifyTopOffset)
        Canvas.SetTop(this.ElementBeingDragged, newVertOffset);
      else
        Canvas.SetBottom(this.ElementBeingDragged, newVertOffset);
    }

    protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseUp(e);
      // A null element makes the move handler return early, which ends the drag.
      this.ElementBeingDragged = null;
    }

    /// <summary>
    /// Arranges only the first child, and only while an element is set for dragging; an axis whose
    /// offset is unset falls back to 0.
    /// </summary>
    protected override Size ArrangeOverride(Size size)
    {
      double x = 0.0;
      double y = 0.0;
      if (Children.Count > 0 && Children[0] != null && ElementBeingDragged != null)
      {
        if (!double.IsNaN(Canvas.GetTop(ElementBeingDragged)))
          y = Canvas.GetTop(Children[0]);
        if (!double.IsNaN(Canvas.GetLeft(ElementBeingDragged)))
          x = Canvas.GetLeft(Children[0]);
        Children[0].Arrange(new Rect(new Point(x, y), Children[0].DesiredSize));
      }
      return size;
    }

    private Rect CalculateDragElementRect(double newHorizOffset, double newVertOffset)
    {
      if (this.ElementBeingDragged == null)
        throw new InvalidOperationException("ElementBeingDragged is null.");
      Size renderSize = this.ElementBeingDragged.RenderSize;
      // Turns a Right offset into a left position; for example, an ActualWidth of 500, Right 50
      // and a width of 200 give x = 250.
      double x = !this.modifyLeftOffset ? this.ActualWidth - newHorizOffset - renderSize.Width : newHorizOffset;
      double y = !this.modifyTopOffset ? this.ActualHeight - newVertOffset - renderSize.Height : newVertOffset;
      Point point = new Point(x, y);
      return new Rect(point, renderSize);
    }

    /// <summary>
    /// NaN means the attached property is unset; with both sides unset the result is 0, anchored to
    /// side1.
    /// </summary>
    private static double ResolveOffset(double side1, double side2, out bool useSide1)
    {
      useSide1 = true;
      if (double.IsNaN(side1))
      {
        if (double.IsNaN(side2))
          return 0.0;
        useSide1 = false;
        return side2;
      }
      return side1;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      // Claims all offered space, whatever the children's sizes.
      return availableSize;
    }
  }
}
