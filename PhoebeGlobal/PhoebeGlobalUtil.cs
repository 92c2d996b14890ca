/*
 * Shared helpers for the program, most of them stateless. The only shared state is the string
 * table: GetStringByID reads it through GetStringTable, which builds it once from an embedded XML
 * resource under a lock and keeps it for the life of the process. GetAppDataPath gives the
 * per-user folder that PhoebeGlobalTrace also writes its log into. OpenURLbyDefaultBrowser and
 * GetStringTable report their failures through that log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 全局工具方法。
    /// 用到 WPF 类型的方法只在方法体内使用它们，其余方法在没有 WPF 的环境下也能调用。
    /// </summary>
    public static class PhoebeGlobalUtil
    {
        private const string s_sAppFolderName = "Phoebe";
        private const string s_sStringsResourceName = "Com.Zenvalor.Phoebe.PhoebeGlobal.Resources.Strings.xml";
        /// <summary>
        /// Null until the first lookup; after that, the same table, possibly empty, is returned for
        /// the life of the process.
        /// </summary>
        private static Dictionary<string, string> s_StringTable;
        private static readonly object s_StringTableLock = new object();

        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        public static void OpenURLbyDefaultBrowser(string sUrl)
        {
            if (string.IsNullOrEmpty(sUrl))
            {
                return;
            }

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(sUrl);
                // Shell execution hands the URL to the system's registered handler, the default
                // browser for web addresses, instead of trying to run it as a program.
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("OpenURLbyDefaultBrowser failed: " + sUrl + " " + ex.Message, true);
            }
        }

        /// <summary>
        /// 程序在用户应用数据目录下的文件夹，不存在时创建
        /// </summary>
        public static string GetAppDataPath()
        {
            string sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), s_sAppFolderName);
            // Created on demand so callers, the logger among them, can write into it at once.
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            return sPath;
        }

        /// <summary>
        /// 按 ID 取界面文字，找不到时返回 ID 本身
        /// </summary>
        public static string GetStringByID(string sID)
        {
            if (string.IsNullOrEmpty(sID))
            {
                return sID;
            }

            string sText;
            // A missing ID comes back unchanged, so an untranslated key shows as itself instead of
            // failing.
            if (GetStringTable().TryGetValue(sID, out sText))
            {
                return sText;
            }
            return sID;
        }

        private static Dictionary<string, string> GetStringTable()
        {
            lock (s_StringTableLock)
            {
                // Checked inside the lock so two first callers do not both parse the resource.
                if (s_StringTable != null)
                {
                    return s_StringTable;
                }

                Dictionary<string, string> table = new Dictionary<string, string>();
                try
                {
                    // If the name does not match an embedded resource, the stream is null, Load
                    // throws, and the catch leaves the table empty.
                    using (Stream stream = typeof(PhoebeGlobalUtil).Assembly.GetManifestResourceStream(s_sStringsResourceName))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(stream);
                        foreach (XmlNode node in doc.SelectNodes("/Strings/String"))
                        {
                            XmlAttribute idAttribute = node.Attributes["ID"];
                            if (idAttribute != null)
                            {
                                // Elements without an ID attribute are skipped; a repeated ID
                                // keeps the text of its last element.
                                table[idAttribute.Value] = node.InnerText;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("GetStringTable failed: " + ex.Message, true);
                }
                // The table is cached even after a failure, so the resource is not read again and
                // every lookup falls back to its ID.
                s_StringTable = table;
                return s_StringTable;
            }
        }

        /// <summary>
        /// 字符长度：一个中日韩字符按两个字符计算
        /// </summary>
        public static int GetChineseCharactersToCharLength(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return 0;
            }

            int nLength = 0;
            foreach (char c in sText)
            {
                // "ab汉字" counts 1+1+2+2 = 6; a character outside the basic plane is two UTF-16
                // surrogates, counted 1 each.
                nLength += IsWideCharacter(c) ? 2 : 1;
            }
            return nLength;
        }

        private static bool IsWideCharacter(char c)
        {
            return (c >= '\u1100' && c <= '\u115F')      // 韩文字母
                || (c >= '\u2E80' && c <= '\uA4CF')      // 中日韩部首、标点、假名、汉字
                || (c >= '\uAC00' && c <= '\uD7A3')      // 韩文音节
                || (c >= '\uF900' && c <= '\uFAFF')      // 兼容汉字
                || (c >= '\uFE30' && c <= '\uFE4F')      // 兼容形式
                || (c >= '\uFF00' && c <= '\uFF60')      // 全角字符
                || (c >= '\uFFE0' && c <= '\uFFE6');
        }

        /// <summary>
        /// 设置密码框的光标位置（PasswordBox 的 Select 不公开）
        /// </summary>
        public static void SetSelection(PasswordBox passwordBox, int nStart, int nLength)
        {
            if (passwordBox == null)
            {
                return;
            }

            // The method is non-public, so it is found by reflection; when the runtime has no such
            // method, the call does nothing.
            MethodInfo selectMethod = typeof(PasswordBox).GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic);
            if (selectMethod != null)
            {
                selectMethod.Invoke(passwordBox, new object[] { nStart, nLength });
            }
        }

        /// <summary>
        /// 把字符串中间连续的空白换成一个空格
        /// </summary>
        public static string ReplaceMidWhiteSpace(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return sText;
            }
            // Leading and trailing runs are replaced too, not removed: " a \t b " becomes " a b ".
            return Regex.Replace(sText, @"\s+", " ");
        }

        /// <summary>
        /// 在 dispatcher 的线程上执行 method：已在该线程上时直接执行，否则同步调用
        /// </summary>
        public static void Invoke_s(Dispatcher dispatcher, DispatcherPriority priority, ThreadStart method)
        {
            if (method == null)
            {
                return;
            }

            // A null dispatcher runs the method on the calling thread; on the dispatcher's own
            // thread it runs inline, without going through Invoke.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                method();
            }
            else
            {
                // Blocks the caller until the method has run on the dispatcher thread; the
                // priority only matters on this path.
                dispatcher.Invoke(priority, method);
            }
        }

        /// <summary>
        /// 把 GDI+ 位图转成 WPF 位图（已冻结，可跨线程使用）
        /// </summary>
        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // PNG keeps the alpha channel through the round trip; Position must be reset, or
                // the decoder would start reading at the end of the stream.
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes during EndInit, so the image stays valid after the using block
                // disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 文件大小的显示文字，如 "512 B"、"1.5 KB"、"2.25 MB"
        /// </summary>
        public static string FormatFileSize(long lSize)
        {
            string[] units = new string[] { "B", "KB", "MB", "GB", "TB" };
            double dSize = lSize;
            int nUnit = 0;
            // Divides by 1024 per unit and stops at TB, so larger sizes stay in TB with large
            // numbers.
            while (dSize >= 1024 && nUnit < units.Length - 1)
            {
                dSize /= 1024;
                nUnit++;
            }

            // Bytes use the original integer, so 512 gives "512 B"; negative sizes also stay in
            // bytes.
            if (nUnit == 0)
            {
                return string.Format("{0} {1}", lSize, units[0]);
            }
            // Up to two decimals, trailing zeros dropped: 1536 gives "1.5 KB" and 2359296 gives
            // "2.25 MB".
            return string.Format("{0:0.##} {1}", dSize, units[nUnit]);
        }

        /// <summary>
        /// 让窗口在其所有者窗口的中央出现，没有所有者时在屏幕中央
        /// </summary>
        public static void AdjustWindowStartUpLocation(Window window)
        {
            if (window == null)
            {
                return;
            }

            // Call this before the window is shown, since the startup location only applies when
            // the window first appears.
            if (window.Owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
