/*
 * Checks text against a list of forbidden words loaded once from a resource embedded in the
 * assembly. The first call reads the resource line by line as UTF-8 under a lock, trims each line
 * and drops blank ones; later calls reuse the list. If loading fails, including when the resource
 * is missing, the error is logged and an empty list is kept, so every text then passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 禁用词检查：词表随程序发布（Resources/KeyWords.txt，每行一个词）
    /// </summary>
    public static class KeyWordsManage
    {
        private const string s_sKeyWordsResourceName = "Com.Zenvalor.Phoebe.PhoebeGlobal.Resources.KeyWords.txt";
        private static List<string> s_KeyWords;
        private static readonly object s_KeyWordsLock = new object();

        /// <summary>
        /// 文字中含有禁用词时返回 true
        /// </summary>
        public static bool IsCheckWords(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return false;
            }

            foreach (string sWord in GetKeyWords())
            {
                // A plain substring test that ignores case by ordinal rules, so a word also
                // matches inside a longer word.
                if (sText.IndexOf(sWord, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static List<string> GetKeyWords()
        {
            lock (s_KeyWordsLock)
            {
                if (s_KeyWords != null)
                {
                    return s_KeyWords;
                }

                List<string> words = new List<string>();
                try
                {
                    using (Stream stream = typeof(KeyWordsManage).Assembly.GetManifestResourceStream(s_sKeyWordsResourceName))
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string sLine;
                        while ((sLine = reader.ReadLine()) != null)
                        {
                            sLine = sLine.Trim();
                            if (sLine.Length > 0)
                            {
                                words.Add(sLine);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Load key words failed: " + ex.Message, true);
                }
                // Stored even after a failure, so loading is never retried in this process.
                s_KeyWords = words;
                return s_KeyWords;
            }
        }
    }
}
