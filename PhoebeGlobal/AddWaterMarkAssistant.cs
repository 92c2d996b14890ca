/*
 * Keeps an in-memory list of the watermark texts an account has used, stored as a UTF-8 text file
 * with one text per line under Users\<account> in the app data folder. Loading replaces the list
 * with the file's non-empty lines, dropping duplicates, while saving writes the list back exactly
 * as it stands. Both log failures instead of throwing. The singleton has one list shared by
 * whichever account was loaded last, so callers load for an account before changing and saving it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 最近使用的文字水印：每个帐号一个文件（Users/帐号/UsedWaterMarkText.txt），每行一条，新的在前
    /// </summary>
    public class AddWaterMarkAssistant
    {
        private const string s_sUsedWaterMarkFileName = "UsedWaterMarkText.txt";
        private static readonly AddWaterMarkAssistant s_UniqueInstance = new AddWaterMarkAssistant();

        /// <summary>
        /// 当前帐号最近使用的水印文字，新的在前
        /// </summary>
        public List<string> UsedWaterTextList = new List<string>();

        private AddWaterMarkAssistant()
        {
        }

        public static AddWaterMarkAssistant UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        private static string GetUsedWaterMarkFilePath(string sAccountName)
        {
            return Path.Combine(Path.Combine(Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Users"), sAccountName), s_sUsedWaterMarkFileName);
        }

        /// <summary>
        /// 读入帐号保存过的水印文字
        /// </summary>
        public void LoadUsedWaterMarkText(string sAccountName)
        {
            // Cleared first, so an empty account name, a missing file or any read error leaves an
            // empty list rather than a previous account's texts.
            UsedWaterTextList.Clear();
            if (string.IsNullOrEmpty(sAccountName))
            {
                return;
            }

            try
            {
                string sPath = GetUsedWaterMarkFilePath(sAccountName);
                if (!File.Exists(sPath))
                {
                    return;
                }
                foreach (string sLine in File.ReadAllLines(sPath, Encoding.UTF8))
                {
                    // Empty lines and repeats are skipped and the first occurrence keeps its
                    // place; for example, lines "A", "", "B", "A" give [A, B].
                    if (sLine.Length > 0 && !UsedWaterTextList.Contains(sLine))
                    {
                        UsedWaterTextList.Add(sLine);
                    }
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("LoadUsedWaterMarkText failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// 把当前的水印文字列表保存到帐号下
        /// </summary>
        public void SaveUsedWaterMarkText(string sAccountName)
        {
            if (string.IsNullOrEmpty(sAccountName))
            {
                PhoebeGlobalTrace.WriteMsgLog("SaveUsedWaterMarkText without account", false);
                return;
            }

            try
            {
                string sPath = GetUsedWaterMarkFilePath(sAccountName);
                // Creates the account's folder on the first save; an existing folder is left as it
                // is.
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                // Overwrites the whole file in list order, so the newest-first order survives.
                // Empty or repeated entries are written as they are and only dropped on the next
                // load.
                File.WriteAllLines(sPath, UsedWaterTextList.ToArray(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("SaveUsedWaterMarkText failed: " + ex.Message, true);
            }
        }
    }
}
