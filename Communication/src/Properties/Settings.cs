using System.Configuration;

namespace Com.Zenvalor.Phoebe.Communication.Properties
{
    /// <summary>
    /// Communication 的设置: the sign-in server address comes from the appSettings key
    /// "SignInServerUrl" of the program's .config (default: the local stand-in).
    /// </summary>
    public static class Settings
    {
        private const string DefaultSignInServerUrl = "http://127.0.0.1:8731/";
        private static string s_sSignInServerUrl = null;

        public static string SignInServerUrl
        {
            get
            {
                if (s_sSignInServerUrl == null)
                {
                    string sUrl = ConfigurationManager.AppSettings["SignInServerUrl"];
                    s_sSignInServerUrl = string.IsNullOrEmpty(sUrl) ? DefaultSignInServerUrl : sUrl;
                }
                return s_sSignInServerUrl;
            }
            set { s_sSignInServerUrl = value; }
        }
    }
}
