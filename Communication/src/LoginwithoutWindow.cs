/*
 * Logs in without a login window, using the saved user name and password, and reacts to the result
 * on the WPF UI thread. DoAutoLogin records whether the run came from auto-start, decrypts the
 * stored password with the user name as key factor, and hands both callbacks to
 * LoginAssistant.UniqueInstance.TryLogin. The flag m_bIsbyAutoStart decides whether the callbacks
 * touch the login controls: a manual run disables menus and links first and restores them
 * afterwards. An auto-start run leaves them alone except after a rejected login.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

using Com.Zenvalor.Phoebe.PhoebeGlobal;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 最小化启动时的静默登陆
    /// 登陆响应逻辑。
    /// 没有UI,只是后台登陆
    /// </summary>
    class LoginwithoutWindow
    {
        private string m_sUsername = String.Empty;
        /// <summary>
        /// Set at the start of DoAutoLogin and read later by both callbacks, so it must be assigned
        /// before TryLogin can call back.
        /// </summary>
        private bool m_bIsbyAutoStart;
        /// <summary>
        /// Login by AutoLogin
        /// </summary>
        public void DoAutoLogin(bool bIsByAutoStart)
        {
            m_bIsbyAutoStart = bIsByAutoStart;
            if (!bIsByAutoStart)
                LoginAssistant.SetMenuandLinkTextEnable(false);
            string sSavedUserName;
            string sSavedPassword;
            bool bIsPhoebeAutoLogin;
            bool bIsKeepPassword;



            LoginAssistant.ReadDefaultUserInfo(out sSavedUserName, out sSavedPassword, out bIsKeepPassword, out bIsPhoebeAutoLogin);

            string Password = string.Empty;

            // The factor must be the same user name used when the password was saved; with any
            // other factor, decryption yields a different string or an empty one.
            Password = StringEncryptHelper.StringDecrypt(sSavedPassword, sSavedUserName);//解密
            m_sUsername = sSavedUserName;

            LoginAssistant.UniqueInstance.TryLogin(sSavedUserName, Password, AutoLoginResponseCallback, AutoLoginErrCallback);

        }

        /// <summary>
        /// 最小化运行下自动登录超时，退出自动登录
        /// </summary>
        /// <param name="args"></param>
        private void AutoLoginErrCallback(DelegateBasePostArgs args)
        {

            // UI work is posted to the application's Dispatcher at Send priority rather than run
            // in the callback; the window is raised and the controls reset to the logged-out state
            // only for a manual run.
            if (!m_bIsbyAutoStart)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                 {
                     CommunicationAccessPhoebe.m_BringWindowToTopDelegate();
                     LoginAssistant.InitLoginControls(false);
                 });
            // Runs whatever the flag is, without waiting for the posted UI work.
            LoginAssistant.UniqueInstance.CancelLogin();

        }
        /// <summary>
        /// 登陆后回调
        /// </summary>
        /// <param name="status"></param>
        private void AutoLoginResponseCallback(DelegateBasePostArgs args)
        {

            LoginDoneArgs logininfo = null;

            ThreadStart LoadMenu = null;

            logininfo = args as LoginDoneArgs;
           
            // Arguments that are not LoginDoneArgs are ignored, with no UI change.
            if (logininfo == null)
                return;
            LoginStatus status = logininfo.m_status;

            if (status == LoginStatus.LoggedInSuccess)
            {

                Dispatcher UIdispather = System.Windows.Application.Current.Dispatcher;
                if(LoadMenu==null)
                    LoadMenu = delegate()
                    {
                        // Relies on the login entry sitting at index 2 of the TrayIconContextMenu
                        // resource; if the resource is missing, only the login controls are
                        // updated.
                        ContextMenu menu = System.Windows.Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
                        if (menu != null)
                        {
                            //将登录选项置为无效
                            ((System.Windows.Controls.MenuItem)(menu.Items[2])).IsEnabled = false;
                        }
                        if(!m_bIsbyAutoStart)
                            LoginAssistant.InitLoginControls(true);

                    };

                UIdispather.BeginInvoke(DispatcherPriority.Send, LoadMenu);
            }
            else
            {

                    // Any status other than success raises the window and resets the controls even
                    // for an auto-start run, unlike the error callback.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                     {
                         CommunicationAccessPhoebe.m_BringWindowToTopDelegate();
                         LoginAssistant.InitLoginControls(false);
                     });
                

            }
        }



    }

}
