/*
 * Event data for an album upload: the constructor fixes only the album name and destination, while
 * description, authorization value, password, album ID and photo type start at their defaults and
 * must be filled in through setters before the event is raised.
 */
using System;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Global;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Drawing.Imaging;
using Com.Zenvalor.Phoebe.ThreadsManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PrintUploadArgs : EventArgs
    {
        public PrintUploadArgs(string AlbumName, PrintUploadDest Dest)
            : base()
        {
            m_sAlbumName = AlbumName;
            m_printUploadDest = Dest;
        }


        private string m_sAlbumName;
        public string AlbumName
        {
            get { return m_sAlbumName; }
            set { m_sAlbumName = value; }
        }


        private string m_sNewAlbumDesc;
        public string NewAlbumDesc
        {
            get { return m_sNewAlbumDesc; }
            set { m_sNewAlbumDesc = value; }
        }


        /// <summary>
        /// Plain int with no range check; it stays 0 until set.
        /// </summary>
        private int m_iNewAlbumAuth;
        public int NewAlbumAuth
        {
            get { return m_iNewAlbumAuth; }
            set { m_iNewAlbumAuth = value; }
        }

        private string m_sPassword;
        public string Password
        {
            get { return m_sPassword; }
            set { m_sPassword = value; }
        }

        /// <summary>
        /// Starts at 0 unless assigned; nothing here keeps it consistent with AlbumName.
        /// </summary>
        private long m_lAlbumId;
        public long AlbumID
        {
            get { return m_lAlbumId; }
            set { m_lAlbumId = value; }
        }

        private PrintUploadDest m_printUploadDest;
        public PrintUploadDest printUploadDest
        {
            get { return m_printUploadDest; }
            set { m_printUploadDest = value; }
        }
      

        /// <summary>
        /// Auto-property with no constructor argument, so it holds the default value of
        /// UploadPhotoType until set.
        /// </summary>
        public UploadPhotoType UploadOriPhoto { set; get; }
    }
}
