/*
 * Registers the photo-edit routed events once, when the class is first used. Each uses the bubble
 * strategy, the plain RoutedEventHandler type and PhotoEvents as owner, so a handler placed on any
 * ancestor of the raising control receives the event.
 */
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 照片编辑的路由事件：由各子控件引发，冒泡到 PhotoEditControl 处理
    /// </summary>
    public static class PhotoEvents
    {
        public static readonly RoutedEvent InitShowPhotoCompletedEvent = Register("InitShowPhotoCompleted");
        public static readonly RoutedEvent OneKeyEffectEvent = Register("OneKeyEffect");
        public static readonly RoutedEvent RotateEffectEvent = Register("RotateEffect");
        public static readonly RoutedEvent AdvanceAdjustEffectEvent = Register("AdvanceAdjustEffect");
        public static readonly RoutedEvent CropEffectEvent = Register("CropEffect");
        public static readonly RoutedEvent ClipSizeChangedEvent = Register("ClipSizeChanged");
        public static readonly RoutedEvent SizeEffectEvent = Register("SizeEffect");
        public static readonly RoutedEvent MapClosedEvent = Register("MapClosed");
        public static readonly RoutedEvent MapRectangleMovedEvent = Register("MapRectangleMoved");
        public static readonly RoutedEvent CanvasSizeChangedEvent = Register("CanvasSizeChanged");

        /// <summary>
        /// Names must be unique for the owner type, because EventManager rejects a second
        /// registration of the same name.
        /// </summary>
        private static RoutedEvent Register(string sName)
        {
            return EventManager.RegisterRoutedEvent(sName, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PhotoEvents));
        }
    }
}
