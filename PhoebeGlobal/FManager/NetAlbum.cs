/*
 * Keeps the signed-in account's list of net albums and their photos, read from an XML file under
 * the app data folder, and downloads single photos to disk on a background thread. Every read of
 * the list file runs under one shared lock. GetNetAlbumDataSource also caches the parsed album
 * list and reuses it until the path or the file's last-write time changes, while the count and
 * photo lookups reload and parse the file on each call. Photo lookups walk every Album element and
 * match the Photo id as text. The downloader reports back through callbacks that run on its own
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// 网络相册列表文件（Users/帐号/Caches/NetAlbumList.xml）的元素和属性名：
    /// &lt;NetAlbumList&gt;&lt;Album id="" name="" authority=""&gt;&lt;Photo id="" mfurl="" mfcache="" /&gt;&lt;/Album&gt;&lt;/NetAlbumList&gt;
    /// </summary>
    public static class XmlConstStringDefine
    {
        public const string sNet_AlbumListFileName = "NetAlbumList.xml";
        public const string sNet_AlbumListElement = "NetAlbumList";
        public const string sNet_AlbumElement = "Album";
        public const string sNet_AlbumElement_IDAttribute = "id";
        public const string sNet_AlbumElement_NameAttribute = "name";
        /// <summary>访问权限：0 公开，1 密码，其他为私有</summary>
        public const string sNet_AlbumElement_AuthorityAttribute = "authority";
        public const string sNet_PhotoElement = "Photo";
        public const string sNet_PhotoElement_IDAttribute = "id";
        /// <summary>中等大小照片的网址</summary>
        public const string sNet_PhotoElement_MFURLAttribute = "mfurl";
        /// <summary>中等大小照片下载到本地的路径</summary>
        public const string sNet_PhotoElement_MFCACHEAttribute = "mfcache";
    }

    /// <summary>
    /// 网络相册
    /// </summary>
    public class NetAlbumItem
    {
        /// <summary>
        /// Filled from the authority attribute; a missing or non-numeric value becomes 2, which by
        /// the attribute's rule (0 public, 1 password) counts as private.
        /// </summary>
        public int AuthrityProperty { get; set; }
        public string NetAlbumNameProperty { get; set; }
        public long NetAlbumIDProperty { get; set; }
    }

    /// <summary>
    /// 登录用户的网络相册列表
    /// </summary>
    public class NetAlbumListDataSource
    {
        private List<NetAlbumItem> m_DataSource = new List<NetAlbumItem>();

        /// <summary>
        /// Returns the live list, not a copy; GetNetAlbumDataSource hands the same cached instance
        /// to every caller while the file is unchanged, so changes made through this list are seen
        /// by later callers.
        /// </summary>
        public List<NetAlbumItem> DataSource
        {
            get { return m_DataSource; }
        }
    }

    /// <summary>
    /// 读写登录用户的网络相册列表文件
    /// </summary>
    public static class NetAlbumDataOperations
    {
        /// <summary>
        /// 登录用户的完整帐号名，登录时设置，退出时清空
        /// </summary>
        public static string s_sAccountName;

        /// <summary>
        /// Guards both the file reads and the three cache fields below, so a cache check and the
        /// refresh that follows it cannot interleave with another thread.
        /// </summary>
        private static readonly object s_FileLock = new object();

        // 上次读出的相册列表，及其文件路径与修改时间
        private static NetAlbumListDataSource s_DataSource;
        private static string s_sDataSourcePath;
        private static DateTime s_DataSourceFileTime;

        /// <summary>
        /// Returns null when no account is signed in, which every caller treats as "no list". For
        /// an account named acct the path is &lt;app data&gt;/Users/acct/Caches/NetAlbumList.xml.
        /// </summary>
        private static string GetNetAlbumListPath()
        {
            if (string.IsNullOrEmpty(s_sAccountName))
            {
                return null;
            }
            string sUserFolder = Path.Combine(Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Users"), s_sAccountName);
            return Path.Combine(Path.Combine(sUserFolder, "Caches"), XmlConstStringDefine.sNet_AlbumListFileName);
        }

        /// <summary>
        /// Null covers three cases alike: no account, no file, or a file that fails to load or
        /// parse; only the last is logged.
        /// </summary>
        private static XmlDocument LoadNetAlbumList()
        {
            string sPath = GetNetAlbumListPath();
            if (sPath == null || !File.Exists(sPath))
            {
                return null;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(sPath);
                return doc;
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("LoadNetAlbumList failed: " + sPath + " " + ex.Message, true);
                return null;
            }
        }

        /// <summary>
        /// The absolute path matches only Album elements that are direct children of a NetAlbumList
        /// root, so a file with another root element yields nothing.
        /// </summary>
        private static XmlNodeList GetAlbumNodes(XmlDocument doc)
        {
            return doc.SelectNodes("/" + XmlConstStringDefine.sNet_AlbumListElement + "/" + XmlConstStringDefine.sNet_AlbumElement);
        }

        private static XmlElement FindPhotoNode(XmlDocument doc, long lPhotoId)
        {
            // The id is compared as text, so it is formatted with the invariant culture; an
            // attribute written as "007" does not match photo 7. If an id repeats, the first match
            // in document order wins.
            string sPhotoId = lPhotoId.ToString(CultureInfo.InvariantCulture);
            foreach (XmlNode album in GetAlbumNodes(doc))
            {
                foreach (XmlNode photo in album.SelectNodes(XmlConstStringDefine.sNet_PhotoElement))
                {
                    XmlElement element = photo as XmlElement;
                    if (element != null && element.GetAttribute(XmlConstStringDefine.sNet_PhotoElement_IDAttribute) == sPhotoId)
                    {
                        return element;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to lDefault on empty, non-numeric or out-of-range text: "42" gives 42, while
        /// "" or "x1" give lDefault.
        /// </summary>
        private static long ParseLong(string sValue, long lDefault)
        {
            long lValue;
            return long.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue) ? lValue : lDefault;
        }

        /// <summary>
        /// 登录用户的网络相册；没有登录或没有列表文件时为空列表。
        /// 列表文件没有变化时返回上次读出的列表
        /// </summary>
        public static NetAlbumListDataSource GetNetAlbumDataSource()
        {
            lock (s_FileLock)
            {
                string sPath = GetNetAlbumListPath();
                DateTime fileTime = (sPath != null && File.Exists(sPath)) ? File.GetLastWriteTimeUtc(sPath) : DateTime.MinValue;
                // DateTime.MinValue above marks "no file". The cache is served only when the same
                // path and the same last-write time produced it; signing in as another account
                // changes the path, and rewriting the file changes the time, and either forces a
                // reparse.
                if (s_DataSource != null && sPath == s_sDataSourcePath && fileTime == s_DataSourceFileTime)
                {
                    return s_DataSource;
                }

                NetAlbumListDataSource dataSource = new NetAlbumListDataSource();
                XmlDocument doc = LoadNetAlbumList();
                if (doc != null)
                {
                    foreach (XmlNode node in GetAlbumNodes(doc))
                    {
                        XmlElement album = (XmlElement)node;
                        NetAlbumItem item = new NetAlbumItem();
                        item.NetAlbumIDProperty = ParseLong(album.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_IDAttribute), 0);
                        item.NetAlbumNameProperty = album.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
                        item.AuthrityProperty = (int)ParseLong(album.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_AuthorityAttribute), 2);
                        dataSource.DataSource.Add(item);
                    }
                }
                // The result is cached even when the file was missing or unreadable, so an empty
                // list is also reused until the file or the account changes.
                s_DataSource = dataSource;
                s_sDataSourcePath = sPath;
                s_DataSourceFileTime = fileTime;
                return dataSource;
            }
        }

        /// <summary>
        /// 登录用户的网络相册个数
        /// </summary>
        public static int GetAlbumCount()
        {
            lock (s_FileLock)
            {
                // Counts Album elements straight from the file, without using the cached list.
                XmlDocument doc = LoadNetAlbumList();
                return (doc == null) ? 0 : GetAlbumNodes(doc).Count;
            }
        }

        /// <summary>
        /// 网络相册照片的属性值；找不到照片或属性时为 null
        /// </summary>
        public static string GetNetAlbumPhotoNodeAttribute(long lPhotoId, string sAttributeName)
        {
            lock (s_FileLock)
            {
                XmlDocument doc = LoadNetAlbumList();
                XmlElement photo = (doc == null) ? null : FindPhotoNode(doc, lPhotoId);
                // HasAttribute separates a missing attribute, reported as null, from one that is
                // present but empty, which comes back as an empty string.
                if (photo == null || !photo.HasAttribute(sAttributeName))
                {
                    return null;
                }
                return photo.GetAttribute(sAttributeName);
            }
        }

        /// <summary>
        /// 照片所在相册的 ID；找不到照片时为 -1
        /// </summary>
        public static long GetAlbumIDFromPhotoID(long lPhotoId)
        {
            lock (s_FileLock)
            {
                XmlDocument doc = LoadNetAlbumList();
                XmlElement photo = (doc == null) ? null : FindPhotoNode(doc, lPhotoId);
                if (photo == null)
                {
                    return -1;
                }
                // FindPhotoNode only searches Photo children of Album elements, so the parent is
                // always an Album; an album id that is missing or not a number gives -1, the same
                // as a photo that is not found.
                return ParseLong(((XmlElement)photo.ParentNode).GetAttribute(XmlConstStringDefine.sNet_AlbumElement_IDAttribute), -1);
            }
        }
    }

    /// <summary>
    /// 照片下载完成的应答
    /// </summary>
    public class CropDownloadArgs : DelegateBasePostArgs
    {
        /// <summary>下载后保存的路径</summary>
        public string m_CropDownloadPath;
    }

    /// <summary>
    /// 在后台线程下载网络相册的照片
    /// </summary>
    public static class NetAlbumBackgroundDownloadHelper
    {
        /// <summary>
        /// 在后台线程把 sUrl 下载到 sCacheFolder，完成后以 CropDownloadArgs 调用 finished，出错时调用 error
        /// </summary>
        /// <param name="sSaveFileName">保存的文件名，为空时由相册、照片 ID 和下载类型组成</param>
        public static void DownSinglePhotoFromAlbum(string sUrl, OperationType opType, long lAlbumId, long lPhotoId,
            string sCacheFolder, string sSaveFileName, GlobalDelegateWithArgs finished, GlobalDelegateWithArgs error)
        {
            // The thread does all the work, so this method returns at once; any exception (empty
            // folder, null or malformed URL, network or file errors) is logged and turned into a
            // call to error, never thrown to the caller.
            Thread downloadThread = new Thread(delegate()
            {
                string sSavePath = null;
                try
                {
                    if (string.IsNullOrEmpty(sCacheFolder))
                    {
                        throw new ArgumentException("no cache folder");
                    }
                    Uri uri = new Uri(sUrl);
                    if (string.IsNullOrEmpty(sSaveFileName))
                    {
                        // The extension comes from the URL path only, so a query string is
                        // ignored, and ".jpg" is used when there is none. Example: album 12, photo
                        // 345 and a path ending in a.png give "12_345_" followed by opType's text
                        // and ".png".
                        string sExtension = Path.GetExtension(uri.AbsolutePath);
                        if (string.IsNullOrEmpty(sExtension))
                        {
                            sExtension = ".jpg";
                        }
                        sSaveFileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}{3}", lAlbumId, lPhotoId, opType, sExtension);
                    }

                    Directory.CreateDirectory(sCacheFolder);
                    sSavePath = Path.Combine(sCacheFolder, sSaveFileName);
                    // The download goes to a ".part" file first, so the final name only ever holds
                    // a complete file.
                    string sTempPath = sSavePath + ".part";
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile(uri, sTempPath);
                        }
                        // File.Move throws when the target exists, so an earlier copy is removed
                        // first and the new download replaces it.
                        if (File.Exists(sSavePath))
                        {
                            File.Delete(sSavePath);
                        }
                        File.Move(sTempPath, sSavePath);
                    }
                    finally
                    {
                        // After a successful move the temp file is gone and this does nothing;
                        // after a failed download it removes the partial file.
                        if (File.Exists(sTempPath))
                        {
                            File.Delete(sTempPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("DownSinglePhotoFromAlbum failed: " + sUrl + " " + ex.Message, true);
                    // The error callback gets a bare DelegateBasePostArgs with no path. Both
                    // callbacks run on this download thread, not on the caller's thread.
                    if (error != null)
                    {
                        error(new DelegateBasePostArgs());
                    }
                    return;
                }

                if (finished != null)
                {
                    CropDownloadArgs args = new CropDownloadArgs();
                    args.m_CropDownloadPath = sSavePath;
                    finished(args);
                }
            });
            // A background thread does not keep the process alive, so a download still running at
            // exit is dropped.
            downloadThread.IsBackground = true;
            downloadThread.Start();
        }
    }
}
