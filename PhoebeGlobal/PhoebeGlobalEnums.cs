namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 水印的种类
    /// </summary>
    public enum AddTextWaterMarkEnum
    {
        None,
        TextWaterMark
    }

    /// <summary>
    /// 下载的种类。0、1、2 与下载应答中的整数 OperationType 一致（主题贴图、背景图、宠物图）；
    /// PointMF 为网络相册照片的中等尺寸图
    /// </summary>
    public enum OperationType
    {
        ThemeSticker = 0,
        Background = 1,
        PetPhoto = 2,
        PointMF = 3
    }

    /// <summary>
    /// 冲印的照片尺寸（寸，长边的英寸数）
    /// </summary>
    public enum PhotoSize
    {
        PHOTO4 = 4,
        PHOTO5 = 5,
        PHOTO6 = 6,
        PHOTO7 = 7,
        PHOTO8 = 8,
        PHOTO10 = 10,
        PHOTO12 = 12
    }

    /// <summary>
    /// 冲印照片上传的目的地
    /// </summary>
    public enum PrintUploadDest
    {
        PrintServer,
        NetAlbum
    }

    /// <summary>
    /// 上传窗口中相册的选择状态
    /// </summary>
    public enum SeletecdAlbumType
    {
        NotSeletecd,
        NoAlbunm,
        AlbumSuccess
    }

    /// <summary>
    /// 新建相册时出错提示的位置
    /// </summary>
    public enum ToolTipEnum
    {
        AlbumName,
        AlbumDesc
    }

    /// <summary>
    /// 上传照片的方式
    /// </summary>
    public enum UploadPhotoType
    {
        QUICKUPLOAD,
        PRINTUPLOAD
    }

    /// <summary>
    /// 无参数的回调
    /// </summary>
    public delegate void GlobalDelegateWithNoArgs();

    /// <summary>
    /// 带参数的异步回调
    /// </summary>
    public delegate void GlobalDelegateWithArgs(DelegateBasePostArgs args);

    /// <summary>
    /// 所有异步应答参数的基类
    /// </summary>
    public class DelegateBasePostArgs
    {
        public DelegateBasePostArgs()
        {
        }
    }
}
