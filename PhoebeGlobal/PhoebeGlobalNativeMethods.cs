/*
 * Reads the cookies that the system's WinINet store holds for a URL and can pick out one named
 * entry. GetCookie asks InternetGetCookie for all cookies of the URL, retrying once with a larger
 * buffer. It then splits the result on semicolons.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 系统接口
    /// </summary>
    public static class PhoebeGlobalNativeMethods
    {
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookie(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

        /// <summary>
        /// 从系统的 Internet Cookie 中读取网址 sUrl 下名为 sName 的 Cookie，返回 "名=值"；没有时为 null
        /// </summary>
        public static string GetCookie(string sUrl, string sName)
        {
            string sCookies = null;
            try
            {
                // The first try uses a 1024-character buffer; when the call reports it too small,
                // it writes the needed size into nSize, which the retry uses.
                int nSize = 1024;
                StringBuilder data = new StringBuilder(nSize);
                if (!InternetGetCookie(sUrl, null, data, ref nSize))
                {
                    // Any other error gives null.
                    if (Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER)
                    {
                        return null;
                    }
                    data = new StringBuilder(nSize);
                    if (!InternetGetCookie(sUrl, null, data, ref nSize))
                    {
                        return null;
                    }
                }
                sCookies = data.ToString();
            }
            catch (Exception ex)
            {
                // 没有 wininet（非 Windows）时读不到 Cookie
                PhoebeGlobalTrace.WriteMsgLog("GetCookie failed: " + ex.Message, true);
                return null;
            }

            if (string.IsNullOrEmpty(sName))
            {
                return sCookies;
            }

            // 返回的是 "a=1; b=2" 形式，取出指定名字的那一项
            foreach (string sPart in sCookies.Split(';'))
            {
                string sCookie = sPart.Trim();
                // The match is ordinal and case-sensitive on the trimmed entry: for "a=1; b=2" and
                // sName "b" the result is "b=2".
                if (sCookie.StartsWith(sName + "=", StringComparison.Ordinal))
                {
                    return sCookie;
                }
            }
            return null;
        }
    }
}
