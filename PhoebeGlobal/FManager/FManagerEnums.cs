namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// 照片来源：本地照片或网络相册
    /// </summary>
    public enum AlbumType
    {
        PHOEBE,
        NetAlbum
    }

    /// <summary>
    /// 冲印裁剪的状态
    /// </summary>
    public enum CropType
    {
        /// <summary>用户调整过裁剪框，尚未确认</summary>
        SettingbyUser,
        /// <summary>裁剪设置已确认</summary>
        SettingCommited,
        /// <summary>留白：整张照片放进冲印尺寸，不裁掉内容</summary>
        CutCommited
    }

    /// <summary>
    /// 冲印相纸
    /// </summary>
    public enum PaperType
    {
        Glossy,
        Matte
    }
}
