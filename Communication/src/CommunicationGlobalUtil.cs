namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 用浏览器打开网络相册/博客相册的地址模板 (string.Format, filled by CommunicationUtil.Open*)
    /// </summary>
    public static class CommunicationGlobalUtil
    {
        // {0} userName, {1} userName, {2} token
        public const string sOpenNetAlbumWithBrowerUrl = "http://photo.example/{1}?user={0}&token={2}";
        // {0} userName, {1} password, {2} userName
        public const string sOpenBlogAlbumWithBrowerUrl = "http://blog.example/{2}/album?user={0}&password={1}";
        // {0} userName, {1} password, {2} userName, {3} albumID
        public const string sOpenBlogAlbumWithBrowerByAlbumIDUrl = "http://blog.example/{2}/album/{3}?user={0}&password={1}";
        // {0} userName, {1} userName, {2} token, {3} albumId
        public const string sOpenNetAlbumWithBrowerByAlbumIdUrl = "http://photo.example/{1}/album/{3}?user={0}&token={2}";
        // {0} userName, {1} userName, {2} token, {3} albumId, {4} photoId
        public const string sOpenNetPhotoWithBrowerByAlubmIdAndPhotoIDUrl = "http://photo.example/{1}/album/{3}/photo/{4}?user={0}&token={2}";
        // {0} userName, {1} password, {2} userName, {3} photoId, {4} albumId
        public const string sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl = "http://blog.example/{2}/album/{4}/photo/{3}?user={0}&password={1}";
    }
}
