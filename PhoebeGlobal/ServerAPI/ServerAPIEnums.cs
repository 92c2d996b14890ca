/*
 * Album access levels and result codes for the ServerAPI namespace.
 */
namespace Com.Zenvalor.Phoebe.ServerAPI
{
    /// <summary>
    /// 网络相册的访问权限
    /// </summary>
    public enum AuthType
    {
        Public = 0,
        Password = 1,
        Private = 2
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public enum ErrorCode
    {
        PGERR_SUCCESS = 0,
        /// <summary>
        /// Members after success count up from 1 in order, so inserting a member renumbers every
        /// later code.
        /// </summary>
        PGERR_FILE_NOT_EXIST,
        PGERR_FILE_READ_FAILED,
        PGERR_FILE_WRITE_FAILED,
        PGERR_INVALID_PARAM,
        PGERR_NETWORK_FAILED,
        PGERR_PASSWORD_ERROR,
        PGERR_USER_NOT_EXIST,
        PGERR_UNKNOWN
    }
}
