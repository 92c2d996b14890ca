/*
 * Holds argument payloads for friend-photo downloads and friend data requests: success and error
 * results name album, photo, friend, path and operation type, and the request arguments pass a
 * Guid to the base class.
 */
using System;

using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

using Com.Zenvalor.Phoebe.Communication.Properties;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DownloadFriendPhotoResponseArgs : DelegateBasePostArgs
    {
        public long albumID;
        public long photoID;
        public string sFriendAccountName;
        public string sPhotoPath;
        public int OperationType;
    }

    /// <summary>
    /// Repeats the success payload's fields and adds errorCode, so a failure still identifies its
    /// photo.
    /// </summary>
    public class DownloadFriendPhotoErrorArgs : DelegateBasePostArgs
    {
        public long albumID;
        public long photoID;
        public string sFriendAccountName;
        public string sPhotoPath;
        public int OperationType;
        public ErrorCode errorCode;
    }

    // 请求服务器获取好友通讯录的参数
    public class FriendAccountArgs : BaseDataRequestToResponse
    {
        public string m_sAccountName;
        /// <summary>
        /// The guid goes to the base constructor; the account name is stored unchecked.
        /// </summary>
        public FriendAccountArgs(Guid guid, string sAccountName)
            : base(guid)
        {
            m_sAccountName = sAccountName;
        }
    }

    // 请求服务器获取好友的相册列表和一个相册项的参数
    public class GetFriendPhotoArgs : BaseDataRequestToResponse
    {
        public string m_sFriendAccountName;
        public long m_lAlbumID;
        /// <summary>
        /// The caller's sAccountName is stored as the friend's name, and albumID is stored
        /// unchecked.
        /// </summary>
        public GetFriendPhotoArgs(Guid guid, string sAccountName, long albumID)
            : base(guid)
        {
            m_sFriendAccountName = sAccountName;
            m_lAlbumID = albumID;
        }
    }
}
