using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 文件管理单例. It stands in this namespace so that it is found before the
    /// Com.Zenvalor.Phoebe.FileManager namespace by the code here.
    /// </summary>
    public class FileManager
    {
        private static readonly FileManager s_UniqueInstance = new FileManager();

        private FileManager()
        {
        }

        public static FileManager UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        /// <summary>
        /// 当前登录用户的网络相册列表 (never null)
        /// </summary>
        public NetAlbumListDataSource NetAlbumDataSource
        {
            get { return NetAlbumDataOperations.GetNetAlbumDataSource(); }
        }
    }
}
