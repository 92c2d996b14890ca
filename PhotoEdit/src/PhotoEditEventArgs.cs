/*
 * Defines the data carried by photo-edit events. Each RoutedEventArgs subclass passes the routed
 * event to its base and keeps one public payload field: the effect, rotation, adjustment or crop
 * data. ClipSizeChangedData and DelPrintPhotoArgs are not routed-event arguments, and OperateType
 * names the layout cases of the print crop window.
 */
using System;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 一键特效事件参数
    /// </summary>
    public class OneKeyEffectEventArgs : RoutedEventArgs
    {
        public OneKeyEffectEnum OneKeyEffectEnum;
        /// <summary>
        /// Passing the routed event to the base sets RoutedEvent, so an instance can go straight to
        /// RaiseEvent.
        /// </summary>
        public OneKeyEffectEventArgs(RoutedEvent routedEvent, OneKeyEffectEnum effect)
            : base(routedEvent)
        {
            this.OneKeyEffectEnum = effect;
        }
    }

    /// <summary>
    /// 旋转与镜像事件参数
    /// </summary>
    public class RotateEffectEventArgs : RoutedEventArgs
    {
        public RotateEnum rotateEnum;
        public RotateEffectEventArgs(RoutedEvent routedEvent, RotateEnum rotate)
            : base(routedEvent)
        {
            this.rotateEnum = rotate;
        }
    }

    /// <summary>
    /// 高级调整事件参数
    /// </summary>
    public class AdvanceAdjustEffectEventArgs : RoutedEventArgs
    {
        public AdvancedData advancedData;
        public AdvanceAdjustEffectEventArgs(RoutedEvent routedEvent, AdvancedData data)
            : base(routedEvent)
        {
            this.advancedData = data;
        }
    }

    /// <summary>
    /// 裁图事件参数
    /// </summary>
    public class CropEffectEventArgs : RoutedEventArgs
    {
        public CropOperationData cropData;
        public CropEffectEventArgs(RoutedEvent routedEvent, CropOperationData data)
            : base(routedEvent)
        {
            this.cropData = data;
        }
    }

    /// <summary>
    /// 裁图框大小（图片像素）
    /// </summary>
    public class ClipSizeChangedData
    {
        /// <summary>
        /// Public fields with no validation; both default to 0.
        /// </summary>
        public int Width;
        public int Height;
    }

    /// <summary>
    /// 删除打印照片的事件参数
    /// </summary>
    public class DelPrintPhotoArgs : EventArgs
    {
    }

    /// <summary>
    /// 打印裁图窗口的排版操作类型
    /// </summary>
    public enum OperateType
    {
        CutNull,//预览：按保存的状态排版
        Rotate,//旋转
        BarSlide,//拖动缩放条
        FirfstLoad,//首次载入
        SecondLoad//再次载入，恢复上次的状态
    }
}
