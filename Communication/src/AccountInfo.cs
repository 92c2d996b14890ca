namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 当前登录的账号; LoginAssistant sets it when a sign-in succeeds.
    /// </summary>
    public static class AccountInfo
    {
        // 完整账号名
        public static string m_sFullusername = string.Empty;
        public static string password = string.Empty;
        // 登录服务器给出的令牌
        public static string m_sToken = string.Empty;

        public static bool IsLoginIn()
        {
            return !string.IsNullOrEmpty(m_sToken);
        }
    }
}
