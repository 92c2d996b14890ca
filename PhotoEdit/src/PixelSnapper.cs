/*
 * A decorator that places its child itself: it works out the child's offset from the child's
 * alignment, margins and desired size, rounds the offset to whole units, and arranges the child at
 * that point with its desired size, while it reports the full final size for itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
 


namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PixelSnapper : Decorator
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            Point vOffset = CalculateOffset(finalSize,Child);
            // Math.Round rounds halves to even, so 54.5 becomes 54 and 55.5 becomes 56.
            vOffset.X=Math.Round(vOffset.X);
            vOffset.Y=Math.Round(vOffset.Y);
            // The child keeps its desired size instead of filling the space, so Stretch alignment
            // does not enlarge it.
            Child.Arrange(new Rect(vOffset, Child.DesiredSize));
          return finalSize;
        }
 
        Point CalculateOffset(Size finalSize,UIElement ui)
        {
            // Stretch alignment, and any child that is not a FrameworkElement, leave the offset at
            // 0 on that axis or on both.
            Point offset = new Point(0, 0);
            if (ui is FrameworkElement)
            {
                FrameworkElement frameEle = ui as FrameworkElement;
                Size desiredSize = frameEle.DesiredSize;
                switch (frameEle.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        offset.X = frameEle.Margin.Left;
                        break;
                    case HorizontalAlignment.Right:
                        // Right and bottom alignment subtract the far margin and the desired size;
                        // for example, width 200, right margin 10 and desired width 100 give 90.
                        offset.X = finalSize.Width - frameEle.Margin.Right - desiredSize.Width;
                        break;
                    case HorizontalAlignment.Center:
                        // Centering uses the child's margins, as the other alignments do, e.g. a
                        // width of 200, a desired width of 100 and margins of 10 and 0 give
                        // (200-100+10)/2 = 55.
                        offset.X = (finalSize.Width - desiredSize.Width+frameEle.Margin.Left-frameEle.Margin.Right) / 2;
                        break;
                }
 
                switch (frameEle.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        offset.Y = frameEle.Margin.Top;
                        break;
                    case VerticalAlignment.Bottom:
                        offset.Y = finalSize.Height - frameEle.Margin.Bottom - desiredSize.Height;
                        break;
                    case VerticalAlignment.Center:
                        offset.Y = (finalSize.Height - desiredSize.Height+frameEle.Margin.Top-frameEle.Margin.Bottom) / 2;
                        break;
                }
            }
            return offset;
        }
    }
}
