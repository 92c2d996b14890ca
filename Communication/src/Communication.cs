/*
 * Defines plain data carriers for two request/result exchanges: logging in and downloading a
 * photo. Request classes derive from BaseDataRequestToResponse, while result and error classes
 * derive from DelegateBasePostArgs. The login request carries a guid, an account name and a
 * password. The success result echoes those three and adds a token and a status, and the error
 * result pairs the guid with an error code. The download request carries a URL, photo and group
 * IDs and a target folder. Its result classes repeat those IDs and add the saved path and an int
 * operation type.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Keeps the typed password and the registry password apart, so the two can be held side by
    /// side for one user.
    /// </summary>
    public class UserInfo
    {
        public string sUserName;
        // 用户输入的密码
        public string sPasswdbyUser;
        // 取自注册表中的密码
        public string sPasswdinReg;
        // 是否显示明文密码
        public bool bIsShowPsw;
    }

    public class UsersInfo
    {
        public string sDefaultUserName;
        public bool bIsAutoLogin;
        /// <summary>
        /// Initialized here so a new instance starts with an empty list rather than null.
        /// </summary>
        public List<UserInfo> UserInfoList = new List<UserInfo>();
    }

    public class LoginDoneTag : BaseDataRequestToResponse
    {
        public string m_sGuid;
        public string m_sAccountFullName;
        public string m_sAccountPsw;

        /// <summary>
        /// Stores the arguments as given, without checks, so null values pass through.
        /// </summary>
        public LoginDoneTag(string sGuid, string sAccountFullName, string sAccountPsw)
        {
            m_sGuid = sGuid;
            m_sAccountFullName = sAccountFullName;
            m_sAccountPsw = sAccountPsw;
        }
    }

    public class LoginDoneArgs : DelegateBasePostArgs
    {
        public string m_sGuid;
        public string m_sAccountFullName;
        public string m_sAccountPsw;
        public string m_sToken;
        public LoginStatus m_status;

        public LoginDoneArgs(string sGuid, string sAccountFullName, string sAccountPsw, string sToken, LoginStatus status)
        {
            m_sGuid = sGuid;
            m_sAccountFullName = sAccountFullName;
            m_sAccountPsw = sAccountPsw;
            m_sToken = sToken;
            m_status = status;
        }
    }

    public class LoginErrorArgs : DelegateBasePostArgs
    {
        public string m_sGuid;
        public ErrorCode m_errorCode;

        public LoginErrorArgs(string sGuid, ErrorCode errorCode)
        {
            m_sGuid = sGuid;
            m_errorCode = errorCode;
        }
    }

    /// <summary>
    /// 下载拍拍图片的有关参数
    /// </summary>
    public class DownloadPaiPaiPhotoArgs : Com.Zenvalor.Phoebe.NetLink.BaseDataRequestToResponse
    {
        /// <summary>
        /// Only the guid goes to the base constructor; the other fields keep their defaults until
        /// assigned.
        /// </summary>
        public DownloadPaiPaiPhotoArgs(Guid guid)
            : base(guid)
        { }

        public string m_sURL;
        public long photoID;    // 图片的唯一ID
        public long groupID;    // 图片组的ID
        public string themeName;
        public OperationType m_PaiPaiOperationType;
        public string m_sTargetFolderPath; // 将拍拍图片下载到此文件夹
    };

    /// <summary>
    /// 下载拍拍图片的返回参数
    /// </summary>
    public class DownloadPaiPaiPhotoResponseArgs : DelegateBasePostArgs
    {
        public long photoID;   // 下载的图片的唯一ID
        public long groupID;
        public string themeName;
        public string sPhotoPath;   //图片保存路劲
        public int OperationType;    //操作类型->取值:0表示主题贴图,1表示背景图,2表示宠物图
    };

    /// <summary>
    /// 下载拍拍图片的失败返回参数
    /// </summary>
    public class DownloadPaiPaiPhotoErrorArgs : DelegateBasePostArgs
    {
        public long photoID;
        public long groupID;
        public string themeName;
        public string sPhotoPath;   //图片保存路劲
        public int OperationType;    //操作类型->取值:0表示主题贴图,1表示背景图,2表示宠物图
        /// <summary>
        /// The other fields repeat those of the success class, so a failure still carries its photo
        /// and group IDs.
        /// </summary>
        public ErrorCode errorCode;
    };
}
