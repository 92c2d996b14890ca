/*
 * Appends timestamped log lines to a UTF-8 file in the folder that PhoebeGlobalUtil.GetAppDataPath
 * returns, which creates that folder when needed.
 */
using System;
using System.IO;
using System.Text;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 程序日志：写到应用数据目录下的 Phoebe.log
    /// </summary>
    public static class PhoebeGlobalTrace
    {
        private const string s_sLogFileName = "Phoebe.log";
        private static readonly object s_LogLock = new object();

        /// <summary>
        /// 追加一行带时间的日志
        /// </summary>
        /// <param name="sMsg">日志内容</param>
        /// <param name="bIsError">true 为错误，false 为信息</param>
        public static void WriteMsgLog(string sMsg, bool bIsError)
        {
            // Each line holds the local time to the millisecond, ERROR or INFO, the message and a
            // line break.
            string sLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                DateTime.Now, bIsError ? "ERROR" : "INFO", sMsg, Environment.NewLine);
            try
            {
                // The lock keeps appends from threads in this process from interleaving; a failed
                // path lookup or write is swallowed so it does not reach the caller.
                lock (s_LogLock)
                {
                    File.AppendAllText(GetLogFilePath(), sLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 日志写不进去时不影响程序运行
            }
        }

        /// <summary>
        /// 日志文件的路径
        /// </summary>
        private static string GetLogFilePath()
        {
            return Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), s_sLogFileName);
        }
    }
}
