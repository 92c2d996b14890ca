using System.Collections.Generic;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 操作结果枚举
    /// </summary>
    public enum OptResult
    {
        /// <summary>
        /// The order of values is part of the contract; converting to or from int depends on it.
        /// </summary>
        Unkown,
        S_SUCC,
        E_FAIL
    };

    /// <summary>
    /// 异步操作运行标识
    /// </summary>
    public enum EditOptRunMode
    {
        Sync,
        Async
    }

    /// <summary>
    /// 异步操作的状态
    /// </summary>
    public enum EditOptState
    {
        NotStart,
        Processing,
        Completed
    }

    /// <summary>
    /// 照片处理操作类别
    /// </summary>
    public enum PhotoEditOptTypes
    {
        /// <summary>
        /// Listed in the same order as the editing modes; SetContreteOperationDelegate passes one
        /// of these.
        /// </summary>
        ROTATE, CLIP, SIZE, Advance, OneKey
    }

    /// <summary>
    /// 旋转与镜像操作
    /// </summary>
    public enum RotateEnum
    {
        ClockWiseRotate,
        AntiClockWiseRotate,
        VerMirror,
        HorMirror
    }

    /// <summary>
    /// 镜像类型
    /// </summary>
    public enum MirrorType
    {
        NONE,
        Vertical,
        Horizontal
    }

    /// <summary>
    /// 裁图模式
    /// </summary>
    public enum CropMode
    {
        FreeCrop,//自由裁图模式
        OrignalScale,//原始比例
        OneToOne,//1:1比例
        FourToThree,//4:3比例
        ThreeToTwo,//3:2比例
        SixteenToNine,//16:9比例
        POPO,//POPO的聊天界面头像裁图
        ZENVALORBLOG,//博客的封面照片比例
        Desktop//电脑显示壁纸
    };

    /// <summary>
    /// 选择裁图后，确认或者取消的操作
    /// </summary>
    public enum CropOperationEnum
    {
        CropSizeChanged,//裁图框的大小改变了，可以是选择不同的裁图比例导致的
        Apply,//应用裁图
        Cancel,//取消裁图
        ResetSize//重置裁图框的大小
    }

    /// <summary>
    /// 反色通道类型
    /// </summary>
    public enum ChannelType
    {
        RGB_Channel,//RGB通道
        R_Channel,//红色通道
        G_Channel,//绿色通道
        B_Channel//蓝色通道
    }

    /// <summary>
    /// 高级调整界面操作类型
    /// </summary>
    public enum AdvanceAdjustEnum
    {
        AdvancedAdjust,//高级调整操作
        Apply,//高级调整窗口——应用
        Reset,//高级调整窗口——重置
        Cancel//高级调整操作——取消
    }

    /// <summary>
    /// 尺寸调整操作
    /// </summary>
    public enum SizeAdjustEnum
    {
        Apply,
        Cancel
    }

    /// <summary>
    /// 照片裁图框的拖动方式
    /// </summary>
    public enum ClipFrameDragMode
    {
        /// <summary>
        /// NULL means no handle was pressed. The other values name the corner or edge handle being
        /// dragged, such as LT for left-top.
        /// </summary>
        NULL,//未处于裁图框上鼠标按下的状态
        LT,
        RT,
        LB,
        RB,
        L,
        T,
        R,
        B
    }

    /// <summary>
    /// 更换排版纸张大小的委托
    /// </summary>
    public delegate void ChangePaperTypeHander(FManager.PaperType type);

    /// <summary>
    /// 裁图更改触发事件
    /// </summary>
    public delegate void CropStackPanelExpandCallBack(bool IsExpanded);

    /// <summary>
    /// 修改分辨率通知事件
    /// </summary>
    public delegate void ModifyInchHandler(object sender);

    /// <summary>
    /// 无参数委托类型
    /// </summary>
    public delegate void NoParameterHandler();

    public delegate void SetContreteOperationDelegate(bool bIsContreteOp, PhotoEditOptTypes op);

    public delegate void UpdateImageInfo();

    public delegate void DeleteCropPhotosHandler(List<FManager.CropPhoto> photos);
    public delegate void DelPrintPhotoHandler(object sender, DelPrintPhotoArgs e);

    public delegate void InitOneKeyEffectCallBack(PhotoEditConcretePhotoEffectOp op);

    public delegate void InitAdvancedAdjustCallback(PhotoEditAdvancedAdjustOperation op);


    /// <summary>
    /// An event handler for events that are related to Photos
    /// </summary>
    /// <typeparam name="TRoutedEventArgs">Your routed event args class</typeparam>
    /// <param name="sender">object that triggers the event</param>
    /// <param name="e">The event args instance</param>
    public delegate void PhotoEventHandler<TRoutedEventArgs>(object sender, TRoutedEventArgs e)
        where TRoutedEventArgs : RoutedEventArgs;

    /// <summary>
    /// Similar to .NET's <code>Action</code>, but will not return a value
    /// </summary>
    public delegate void Function(object sender);

    /// <summary>
    /// Don't accept any parameters and doesn't return any value
    /// </summary>
    public delegate void FunctionHandler();

    /// <summary>
    /// Accept only one paramter and don't return any value
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    public delegate void FunctionHandler<T>(T obj);

    public delegate void FunctionHandler<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// Don't accept any paramters but will return a value
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    /// <returns></returns>
    public delegate TResult Function<TResult>();

    public delegate TResult Function<T, TResult>(T arg);

    public delegate TResult Function<T1, T2, TResult>(T1 arg1, T2 arg2);
}

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// This is a value type, so an instance is copied on assignment. Changing a copy does not
    /// update the original.
    /// </summary>
    public struct EditImageStruct
    {
        public string m_sPath;            //临时文件路径
        public double m_dCurrentScale;    //当前缩放倍数
    };
}
