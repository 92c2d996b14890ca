/*
 * Loads the saved default user from an XML file in the app data folder and signs in to the
 * configured server on a background thread, handing the outcome to caller-supplied callbacks.
 * TryLogin records a fresh GUID as the pending request before it starts the thread. DoLogin posts
 * the form and maps the reply to a token or an ErrorCode. If that GUID is still pending under the
 * lock, it fills AccountInfo and NetAlbumDataOperations and then calls onDone or onError.
 * CancelLogin, or a newer TryLogin, replaces the pending GUID, so a late reply is dropped and
 * neither callback is called.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Controls;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication.Properties;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 登录助手: 读取保存的用户, 在后台线程向登录服务器登录, 设置主窗口的登录控件。
    /// Sign-in protocol: POST &lt;SignInServerUrl&gt;login with the form fields user and password;
    /// the server answers "OK &lt;token&gt;" or "ERR &lt;LoginStatus name&gt;".
    /// </summary>
    public class LoginAssistant
    {
        // 保存的用户 (UsersInfo) 在应用数据目录下的文件名
        public const string UsersInfoFileName = "UsersInfo.xml";
        // 登录请求超时 (毫秒)
        private const int LoginTimeout = 15000;

        /// <summary>
        /// The constructor is private, so this is the only instance, and every TryLogin and
        /// CancelLogin share one pending GUID and one lock.
        /// </summary>
        private static readonly LoginAssistant s_UniqueInstance = new LoginAssistant();
        /// <summary>
        /// Guards m_sPendingGuid so that checking the pending request, clearing it and publishing
        /// the token to AccountInfo happen as one step.
        /// </summary>
        private readonly object m_Lock = new object();
        // 正在等待应答的登录请求; null 表示没有 (或已取消)
        private string m_sPendingGuid = null;

        private LoginAssistant()
        {
        }

        public static LoginAssistant UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        /// <summary>
        /// 读取默认用户: 用户名, 加密的密码, 是否记住密码, 是否自动登录。
        /// Empty values when no user was saved.
        /// </summary>
        public static void ReadDefaultUserInfo(out string sUserName, out string sPassword, out bool bIsKeepPassword, out bool bIsAutoLogin)
        {
            // Defaults are set first, so every early return (no file, unreadable XML, no default
            // user) hands back empty strings and false.
            sUserName = string.Empty;
            sPassword = string.Empty;
            bIsKeepPassword = false;
            bIsAutoLogin = false;

            string sPath = Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), UsersInfoFileName);
            if (!File.Exists(sPath))
                return;

            UsersInfo usersInfo;
            try
            {
                // Any read or deserialization error is logged and treated as if no user had been
                // saved.
                using (FileStream stream = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    usersInfo = (UsersInfo)new XmlSerializer(typeof(UsersInfo)).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("Error when read saved users: " + e.Message, true);
                return;
            }
            if (usersInfo == null || string.IsNullOrEmpty(usersInfo.sDefaultUserName))
                return;

            // The auto-login flag is file-wide, but the password and keep flag come from the
            // matching entry. If no entry matches, the name is returned with an empty password and
            // keep set to false.
            sUserName = usersInfo.sDefaultUserName;
            bIsAutoLogin = usersInfo.bIsAutoLogin;
            // The first entry whose name equals the default name wins, and later duplicates are
            // ignored.
            foreach (UserInfo user in usersInfo.UserInfoList)
            {
                if (user.sUserName == usersInfo.sDefaultUserName)
                {
                    // sPasswdinReg 是保存的加密密码, bIsShowPsw 是记住密码的标志
                    sPassword = user.sPasswdinReg ?? string.Empty;
                    bIsKeepPassword = user.bIsShowPsw;
                    break;
                }
            }
        }

        /// <summary>
        /// 后台线程登录; 结果以 LoginDoneArgs 交给 onDone, 或以 LoginErrorArgs 交给 onError。
        /// </summary>
        public void TryLogin(string sUserName, string sPassword, GlobalDelegateWithArgs onDone, GlobalDelegateWithArgs onError)
        {
            // Each attempt gets a new GUID, and storing it as pending supersedes any earlier
            // attempt still running, whose result is then discarded when it finishes.
            LoginDoneTag tag = new LoginDoneTag(Guid.NewGuid().ToString(), sUserName, sPassword);
            lock (m_Lock)
            {
                m_sPendingGuid = tag.m_sGuid;
            }
            Thread loginThread = new Thread(delegate()
            {
                DoLogin(tag, onDone, onError);
            });
            // A background thread does not keep the process alive, so closing the application does
            // not wait for a slow sign-in.
            loginThread.IsBackground = true;
            loginThread.Start();
        }

        /// <summary>
        /// 取消登录: 还未到达的应答被丢弃
        /// </summary>
        public void CancelLogin()
        {
            // This does not abort the HTTP request: the thread runs until the post completes or
            // times out, then finds the GUID gone and returns without a callback.
            lock (m_Lock)
            {
                m_sPendingGuid = null;
            }
        }

        private void DoLogin(LoginDoneTag tag, GlobalDelegateWithArgs onDone, GlobalDelegateWithArgs onError)
        {
            string sAnswer = null;
            ErrorCode errorCode = ErrorCode.PGERR_SUCCESS;
            try
            {
                // Only WebException is mapped to PGERR_NETWORK_FAILED. This includes HTTP error
                // statuses, since HttpWebRequest.GetResponse throws WebException for them.
                sAnswer = PostLogin(tag.m_sAccountFullName, tag.m_sAccountPsw);
            }
            catch (WebException e)
            {
                PhoebeGlobalTrace.WriteMsgLog("Login request failed: " + e.Message, true);
                errorCode = ErrorCode.PGERR_NETWORK_FAILED;
            }

            string sToken = null;
            if (errorCode == ErrorCode.PGERR_SUCCESS)
            {
                // Splitting with a count of 2 keeps everything after the first space, so "OK ab
                // cd" gives the token "ab cd". "ERR PasswordError" maps to PGERR_PASSWORD_ERROR,
                // and a reply with no space or an unknown code maps to PGERR_UNKNOWN.
                string[] parts = sAnswer.Trim().Split(new char[] { ' ' }, 2);
                if (parts.Length == 2 && parts[0] == "OK")
                    sToken = parts[1];
                else if (parts.Length == 2 && parts[0] == "ERR" && parts[1] == LoginStatus.PasswordError.ToString())
                    errorCode = ErrorCode.PGERR_PASSWORD_ERROR;
                else if (parts.Length == 2 && parts[0] == "ERR" && parts[1] == LoginStatus.UserNotExist.ToString())
                    errorCode = ErrorCode.PGERR_USER_NOT_EXIST;
                else
                    errorCode = ErrorCode.PGERR_UNKNOWN;
            }

            // Publishing inside the same lock as the GUID check means AccountInfo.IsLoginIn turns
            // true only for the attempt that is still current.
            lock (m_Lock)
            {
                // 已取消或已被新的登录取代
                if (m_sPendingGuid != tag.m_sGuid)
                    return;
                m_sPendingGuid = null;
                if (sToken != null)
                {
                    AccountInfo.m_sFullusername = tag.m_sAccountFullName;
                    AccountInfo.password = tag.m_sAccountPsw;
                    AccountInfo.m_sToken = sToken;
                    NetAlbumDataOperations.s_sAccountName = tag.m_sAccountFullName;
                }
            }

            // The callbacks run on the login thread after the lock is released, so a handler that
            // updates WPF elements has to go through a Dispatcher.
            if (sToken != null)
                onDone(new LoginDoneArgs(tag.m_sGuid, tag.m_sAccountFullName, tag.m_sAccountPsw, sToken, LoginStatus.LoggedInSuccess));
            else
                onError(new LoginErrorArgs(tag.m_sGuid, errorCode));
        }

        private static string PostLogin(string sUserName, string sPassword)
        {
            // Trimming trailing slashes puts exactly one slash before "login", whether or not the
            // configured base ends with one.
            string sUrl = Settings.SignInServerUrl.TrimEnd('/') + "/login";
            // Both values are percent-escaped and null becomes empty, so characters such as & or =
            // in a password cannot split the form fields.
            byte[] body = Encoding.UTF8.GetBytes("user=" + Uri.EscapeDataString(sUserName ?? string.Empty)
                + "&password=" + Uri.EscapeDataString(sPassword ?? string.Empty));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = body.Length;
            // Timeout limits the wait for the request stream and the response, and
            // ReadWriteTimeout limits each read or write. Both are 15 seconds, after which a
            // WebException reaches DoLogin.
            request.Timeout = LoginTimeout;
            request.ReadWriteTimeout = LoginTimeout;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 登录过程中禁用/恢复主窗口的登录菜单项 (托盘菜单的第三项, 同 LoginwithoutWindow)
        /// </summary>
        public static void SetMenuandLinkTextEnable(bool bEnable)
        {
            // Returns without change when there is no WPF application or main window yet.
            System.Windows.Application app = System.Windows.Application.Current;
            if (app == null || app.MainWindow == null)
                return;
            // Finds the menu through the main window's "TrayIconContextMenu" resource and treats
            // index 2 as the login item. A missing menu, or one with fewer than three items,
            // leaves everything unchanged.
            ContextMenu menu = app.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
            if (menu != null && menu.Items.Count > 2 && menu.Items[2] is MenuItem)
                ((MenuItem)menu.Items[2]).IsEnabled = bEnable;
        }

        /// <summary>
        /// 按登录/未登录状态设置主窗口的登录控件: 已登录时登录菜单项无效
        /// </summary>
        public static void InitLoginControls(bool bIsLoggedIn)
        {
            // Logged in disables the login item, and logged out enables it again.
            SetMenuandLinkTextEnable(!bIsLoggedIn);
        }
    }
}
