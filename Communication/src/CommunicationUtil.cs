/*
 * Builds web album and photo addresses from format templates and opens each in the default browser
 * on its own thread. It also derives a logged-in user's cache folder, reads a JPEG's pixel size by
 * walking its marker segments, manages a single static sync thread, and picks a mail-style user
 * name out of a stored browser cookie. The URL helpers all go through OpenURLinNewThread, so
 * callers never wait for the browser launch. BeginSynMaintain and StopSynMaintain share
 * s_PhotoViewSynThread, and BeginSynMaintain always tries to stop the previous thread before
 * starting a new one.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Security.Policy;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Windows.Threading;

using Com.Zenvalor.FileManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class CommunicationUtil
    {
        /// <summary>
        /// Holds one sync thread at a time and is not cleared after stopping, so later stop calls
        /// inspect that thread's final state; BeginSynMaintain replaces it only after
        /// StopSynMaintain reports the old thread finished.
        /// </summary>
        private static Thread s_PhotoViewSynThread = null;

        /// <summary>
        /// Each Open...WithBrower helper follows the same pattern: it fills a template from
        /// CommunicationGlobalUtil with positional arguments and hands the result to
        /// OpenURLinNewThread, so the argument order must match the template's {n} placeholders.
        /// </summary>
        public static void OpenNetAlbumWithBrower(string userName, string token)
        {
            string urlPath = string.Format(CommunicationGlobalUtil.sOpenNetAlbumWithBrowerUrl, userName, userName, token);
            OpenURLinNewThread(urlPath);
        }

        public static void OpenBlogAlbumWithBrower(string userName, string sPsw)
        {
            string urlPath = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerUrl, userName,sPsw, userName);
            OpenURLinNewThread(urlPath);
        }

        public static void OpenBlogAlbumWithBrowerByAlbumID(string userName, string token, string albumID)
        {
            string sUrl = string.Empty;
            // The second placeholder is filled from AccountInfo.password rather than from a
            // parameter, so the account must already hold the password when this is called.
            sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerByAlbumIDUrl, userName, AccountInfo.password, userName, albumID);
            OpenURLinNewThread(sUrl);
        }

        public static void OpenNetAlbumWithBrowerByAlbumId(string userName, string token, string albumId)
        {
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenNetAlbumWithBrowerByAlbumIdUrl, userName, userName, token, albumId);
            OpenURLinNewThread(sUrl);
        }

        public static void OpenNetPhotoWithBrowerByAlubmIdAndPhotoID(string userName, string token, string albumId, string photoId)
        {
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenNetPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, userName, token, albumId, photoId);
            OpenURLinNewThread(sUrl);
        }

        public static void OpenBlogPhotoWithBrowerByAlubmIdAndPhotoID(string userName, string token, string albumId, string photoId)
        {
            string sUrl = string.Empty;
            // Photo id is passed before album id here, so this template must expect the photo id
            // in {3} and the album id in {4}.
            sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, AccountInfo.password, userName, photoId, albumId);
            OpenURLinNewThread(sUrl);
        }
        /// <summary>
        /// 新开线程打开浏览器
        /// </summary>
        /// <param name="url"></param>
        public static void OpenURLinNewThread(string url)
        {
            // The new thread is a foreground thread by default, so a slow browser launch can keep
            // the process alive until it returns; the caller continues at once.
            Thread nThread = new Thread(new ParameterizedThreadStart(OpenURLinNewThreadFunction));
            nThread.Start(url);
        }
        /// <summary>
        /// 新开线程打开浏览器具体操作
        /// </summary>
        /// <param name="MyUrl"></param>
        public static void OpenURLinNewThreadFunction(object MyUrl)
        {
            // The cast throws InvalidCastException if anything other than a string or null was
            // passed as the thread parameter.
            string myurl = (string)MyUrl;
            PhoebeGlobalUtil.OpenURLbyDefaultBrowser(myurl);
        }

        //登陆用户缓存目录,传递给GalleryModel
        public static string GetUserCacheFolder()
        {
            // The result has the form <app data path>\Users\<full user name>\Caches\ with a
            // trailing separator, so callers can append file names directly; null means no user is
            // logged in.
            if (AccountInfo.IsLoginIn())
            {
                return PhoebeGlobalUtil.GetAppDataPath() + "\\Users\\" +
                       AccountInfo.m_sFullusername + "\\Caches\\";
            }
            else
                return null;
        }

        //得到图片尺寸
        public static Size GetSize(string filePath)
        {
            // 0×0 is the failure value: it is returned for a missing file, a read error, end of
            // file, or a scan that reaches start-of-scan (0xDA) without finding a 0xC0 frame
            // header.
            Size size = new Size(0, 0);


            if (!File.Exists(filePath))
                return size;
            
            FileStream stream = null;
            try
            {
                stream = new FileStream(filePath, FileMode.Open, 
                    FileAccess.Read, FileShare.Read);


                // The first two bytes are discarded without checking, so any file is scanned as if
                // it were a JPEG.
                stream.ReadByte();//跳过头部的FF D8
                stream.ReadByte();


                int b = 0;
                long position = 0;

                // Scans byte by byte; bytes other than 0xFF are passed over until a marker prefix
                // appears.
                while (true)
                {
                    //获得下一个字节
                    b = stream.ReadByte();
                    //是否已经读完
                    if (b < 0) return size;

                    if (b == 0xFF)
                    {
                        //跳过多余的FF
                        do
                        {
                            b = stream.ReadByte();
                        }
                        while (b == 0xFF);
                        //记住下一个数据块的偏移
                        position = stream.Position;

                        switch (b)
                        {
                            // This is the baseline frame header: after the two length bytes come
                            // one precision byte, then height and width as big-endian 16-bit
                            // values, e.g. height bytes 0x01 0xE0 give 1*256+224 = 480.
                            case 0xC0:
                                position = stream.ReadByte() * 256;
                                position = stream.Position + position + stream.ReadByte() - 2;
                                stream.ReadByte();
                                size.Height = stream.ReadByte() * 256;
                                size.Height = size.Height + stream.ReadByte();
                                size.Width = stream.ReadByte() * 256;
                                size.Width = size.Width + stream.ReadByte();
                                return size;
                            // These markers have no length field, so the position saved just after
                            // the marker byte stands and scanning resumes right there.
                            case 0x00:
                            case 0x01:
                            case 0xD0:
                            case 0xD1:
                            case 0xD2:
                            case 0xD3:
                            case 0xD4:
                            case 0xD5:
                            case 0xD6:
                            case 0xD7:
                                break;
                            // Other markers carry a big-endian length that counts its own two
                            // bytes, so the jump target is built from the current position plus
                            // that length minus 2, skipping the segment's payload.
                            default:
                                position = stream.ReadByte() * 256;
                                position = stream.Position + position + stream.ReadByte() - 2;
                                break;
                        }
                        // Stops with the size still at 0×0 when the jump target would reach the
                        // end of the file.
                        if ((position + 1 >= stream.Length))
                        {
                            return size;
                        }
                        stream.Position = position;
                        // 0xDA begins compressed image data; a 0xC0 header must come before it, so
                        // the loop ends here and 0×0 is returned.
                        if (b == 0xDA)
                        {
                            break;
                        }
                    }
                }//end while
            }
            catch (Exception)
            {
                // Any exception during the scan reports 0×0 rather than propagating.
                size.Width = 0;
                size.Height = 0;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return size;
        }

        public static bool BeginSynMaintain(ThreadStart maintainSynFunc)
        {
            // Refuses to start while the previous thread is still running, so at most one sync
            // thread is tracked.
            if (!StopSynMaintain())
            {
                return false;
            }
            s_PhotoViewSynThread = new Thread(maintainSynFunc);
            // Background, so this thread does not keep the application alive on exit.
            s_PhotoViewSynThread.IsBackground = true;
            s_PhotoViewSynThread.Priority = ThreadPriority.AboveNormal;
            s_PhotoViewSynThread.Start();
            return true;
        }

        public static bool StopSynMaintain()
        {
            if (s_PhotoViewSynThread == null)
            {
                return true;
            }
            if (s_PhotoViewSynThread.IsAlive)
            {
                try
                {
                    // Abort on a suspended thread throws ThreadStateException, so a suspended
                    // thread is resumed first.
                    if (s_PhotoViewSynThread.ThreadState == ThreadState.Suspended)
                    {
                        s_PhotoViewSynThread.Resume();
                    }
                    s_PhotoViewSynThread.Abort();
                    // Waits at most 5 seconds for the aborted thread to end; a thread still
                    // unwinding after that makes the method return false.
                    s_PhotoViewSynThread.Join(5000);
                }
                catch (Exception e)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Error when abort viewloadthread: " + e.Message, true);
                }

            }
            // Success requires the Aborted or Stopped bit, e.g. a thread that ended normally gives
            // true, while AbortRequested or Running gives false, and BeginSynMaintain then
            // declines to start.
            if ((s_PhotoViewSynThread.ThreadState & (ThreadState.Aborted | ThreadState.Stopped)) == 0)
                return false;
            else
                return true;
            
        }

        //Get userName from Cookies, it's saved while use logged in with webAccessPhoebe
        public static string GetUsernameFromLocalCookies()
        {
            string cookiesContent = PhoebeGlobalNativeMethods.GetCookie("http://www.mailhost.example", "P_INFO");
            // A null or empty cookie yields string.Empty.
            if (cookiesContent != null && cookiesContent != "")
            {
                cookiesContent =cookiesContent.TrimStart("P_INFO=".ToCharArray());
                char[] charsSeparator = new char[] { '|' };
                // Fields are separated by '|'; the first field that contains one of the listed
                // mail domain suffixes is returned whole as the user name, and string.Empty is
                // returned if none matches.
                string[] arryStr = cookiesContent.Split(charsSeparator);
                for (int i = 0; i < arryStr.Length; i++)
                {
                    if (arryStr[i].Contains("@mailhost.example")
                        || arryStr[i].Contains("@vip.mailhost.example")
                        || arryStr[i].Contains("@im.mailhost.example")
                        || arryStr[i].Contains("@mailtwo.example")
                        || arryStr[i].Contains("@vip.mailtwo.example")
                        || arryStr[i].Contains("@mailthree.example")
                        || arryStr[i].Contains("@mailfour.example")
                        )
                    {
                        return arryStr[i];
                    }
                }

            }

            return string.Empty;
        }

    }
}
