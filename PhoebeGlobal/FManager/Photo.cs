/*
 * Photo records a file's path, name, size and last-write time once, when it is built. A missing
 * file keeps size 0 and DateTime.MinValue, and an empty path also keeps an empty name. The
 * subclasses only pass through to that constructor. EditBrowsePhotos holds edit photos with an
 * index to the one shown, and FManagerDatas holds one such list for all screens to share.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// 一张照片：文件的名称、大小和日期
    /// </summary>
    public class Photo
    {
        private string m_sFilePath;
        private string m_sFileName = string.Empty;
        private long m_lFileSize = 0;
        private DateTime m_FileDate = DateTime.MinValue;

        public Photo(string sPath, AlbumType type)
        {
            m_sFilePath = sPath;
            if (string.IsNullOrEmpty(sPath))
            {
                return;
            }

            // The name is taken even when the file does not exist, and size and date then stay at
            // their defaults; nothing is reread later if the file changes.
            FileInfo info = new FileInfo(sPath);
            m_sFileName = info.Name;
            if (info.Exists)
            {
                m_lFileSize = info.Length;
                m_FileDate = info.LastWriteTime;
            }
        }

        public string FilePath
        {
            get { return m_sFilePath; }
        }

        public string FileName
        {
            get { return m_sFileName; }
        }

        public long FileSize
        {
            get { return m_lFileSize; }
        }

        public DateTime FileDate
        {
            get { return m_FileDate; }
        }
    }

    /// <summary>
    /// 正在编辑的照片
    /// </summary>
    public class CurrentEditPhoto : Photo
    {
        public CurrentEditPhoto(string sPath, AlbumType type)
            : base(sPath, type)
        {
        }
    }

    /// <summary>
    /// 加入编辑列表的照片，显示时即为正在编辑的照片
    /// </summary>
    public class EditPhoto : CurrentEditPhoto
    {
        public EditPhoto(string sPath, AlbumType type)
            : base(sPath, type)
        {
        }
    }

    /// <summary>
    /// 冲印篮中的照片
    /// </summary>
    public class BasketPhoto : Photo
    {
        public BasketPhoto(string sPath, AlbumType type)
            : base(sPath, type)
        {
        }
    }

    /// <summary>
    /// 编辑中的照片列表，Index 指向当前显示的一张
    /// </summary>
    public class EditBrowsePhotos
    {
        private List<EditPhoto> m_Photos = new List<EditPhoto>();
        private int m_iIndex = -1;

        public void Add(EditPhoto photo)
        {
            // Null photos are dropped, so the list never holds null.
            if (photo != null)
            {
                m_Photos.Add(photo);
            }
        }

        public int Index
        {
            get { return m_iIndex; }
            // Not checked against the list; an out-of-range value is kept and CurrentPhotoShow
            // then returns null. The starting value, -1, means nothing is shown.
            set { m_iIndex = value; }
        }

        /// <summary>
        /// 当前显示的照片，Index 不在列表范围内时为 null
        /// </summary>
        public Photo CurrentPhotoShow
        {
            get
            {
                if (m_iIndex < 0 || m_iIndex >= m_Photos.Count)
                {
                    return null;
                }
                return m_Photos[m_iIndex];
            }
        }
    }

    /// <summary>
    /// 各界面共用的照片数据
    /// </summary>
    public static class FManagerDatas
    {
        /// <summary>
        /// Null until some code assigns a list.
        /// </summary>
        public static EditBrowsePhotos s_EditBrowsePhotoDataSource;
    }
}
