/*
 * Three routed-event argument classes, each passing its routed event to the RoutedEventArgs base
 * constructor and keeping its payload in public fields: a size adjustment, a clip size change, and
 * a rectangle's movement with its size.
 */
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class SizeEffectEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// A public field, so any handler that receives these arguments can read or replace it.
        /// </summary>
        public SizeAdjustData sizeAdjustData;
        public SizeEffectEventArgs(RoutedEvent routedEvent, SizeAdjustData sizeData)
            : base(routedEvent)
        {
            this.sizeAdjustData = sizeData;
        }
    }

    public class ClipFrameSizeChangedArgs : RoutedEventArgs
    {
        public ClipFrameSizeChangedArgs(RoutedEvent routedEvent, ClipSizeChangedData data)
            : base(routedEvent)
        {
            this.clipData = data;
        }
        public ClipSizeChangedData clipData;
    }

    public class MapRectangleMovedArgs : RoutedEventArgs
    {
        /// <summary>
        /// The two deltas and the two sizes are stored exactly as passed, with no checks on sign or
        /// range.
        /// </summary>
        public MapRectangleMovedArgs(RoutedEvent routedEvent, double deltaX, double deltaY, 
            double rectWidth, double rectHeight)
            : base(routedEvent)
        {
            this.deltaMoveX = deltaX;
            this.deltaMoveY = deltaY;
            this.rectangleWidth = rectWidth;
            this.rectangleHeight = rectHeight;
        }
        
        public double deltaMoveX;
        public double deltaMoveY;
        public double rectangleWidth;
        public double rectangleHeight;
    }
}
