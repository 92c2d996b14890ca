namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 登录服务器给出的登录状态 (LoginDoneArgs.m_status)
    /// The failure values are the codes the sign-in server answers after "ERR ".
    /// </summary>
    public enum LoginStatus
    {
        LoggedInSuccess,
        // 密码错误
        PasswordError,
        // 用户不存在
        UserNotExist
    }
}
