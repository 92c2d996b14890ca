/*
 * Holds three program options in static fields and loads them from Options.xml in the app data
 * folder the first time any property is read or set. Loading sets the defaults first (prompt on
 * save, quick upload, public albums) and then overrides each value the file supplies, so a missing
 * file, element or unreadable value keeps its default. Setters change only memory; SaveOptions
 * writes all three back as a new file. One lock covers loading, saving and first access. C# lock
 * is reentrant, so SaveOptions may call EnsureLoaded, and EnsureLoaded may call LoadOptions, while
 * holding it.
 */
using System;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 程序选项：保存在应用数据目录下的 Options.xml，文件不存在时用默认值
    /// </summary>
    public static class OptionsManager
    {
        private const string s_sOptionsFileName = "Options.xml";
        private const string s_sRootElement = "Options";
        private const string s_sNotifySaveElement = "NotifySave";
        private const string s_sUploadDefaultTypeElement = "Upload_DefaultType";
        private const string s_sUploadDefaultAlbumPropertyElement = "Upload_DefaultAlbumProperty";

        private static readonly object s_OptionsLock = new object();
        private static bool s_bLoaded = false;
        private static bool s_bNotifySave;
        private static UploadPhotoType s_UploadDefaultType;
        private static AuthType s_UploadDefaultAlbumProperty;

        /// <summary>
        /// 保存照片前是否提示
        /// </summary>
        public static bool NotifySave
        {
            // Each accessor loads the file first if needed, so no separate startup call is
            // required.
            get { EnsureLoaded(); return s_bNotifySave; }
            set { EnsureLoaded(); s_bNotifySave = value; }
        }

        /// <summary>
        /// 上传窗口默认的上传方式
        /// </summary>
        public static UploadPhotoType Upload_DefaultType
        {
            get { EnsureLoaded(); return s_UploadDefaultType; }
            set { EnsureLoaded(); s_UploadDefaultType = value; }
        }

        /// <summary>
        /// 新建网络相册默认的访问权限
        /// </summary>
        public static AuthType Upload_DefaultAlbumProperty
        {
            get { EnsureLoaded(); return s_UploadDefaultAlbumProperty; }
            set { EnsureLoaded(); s_UploadDefaultAlbumProperty = value; }
        }

        private static string GetOptionsFilePath()
        {
            return Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), s_sOptionsFileName);
        }

        private static void EnsureLoaded()
        {
            lock (s_OptionsLock)
            {
                if (!s_bLoaded)
                {
                    LoadOptions();
                }
            }
        }

        /// <summary>
        /// 从选项文件读取选项，文件中没有的项取默认值
        /// </summary>
        public static void LoadOptions()
        {
            lock (s_OptionsLock)
            {
                s_bNotifySave = true;
                s_UploadDefaultType = UploadPhotoType.QUICKUPLOAD;
                s_UploadDefaultAlbumProperty = AuthType.Public;
                // Marked loaded before the file is read, so a bad file is not reread on every
                // access. Calling LoadOptions again discards values that were set but not saved.
                s_bLoaded = true;

                string sPath = GetOptionsFilePath();
                if (!File.Exists(sPath))
                {
                    return;
                }

                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(sPath);
                    XmlNode node = doc.SelectSingleNode("/" + s_sRootElement + "/" + s_sNotifySaveElement);
                    if (node != null)
                    {
                        // bool.TryParse writes false to its out argument on failure, so an
                        // unreadable value such as "yes" turns the option off instead of keeping
                        // true.
                        bool.TryParse(node.InnerText, out s_bNotifySave);
                    }
                    node = doc.SelectSingleNode("/" + s_sRootElement + "/" + s_sUploadDefaultTypeElement);
                    UploadPhotoType uploadType;
                    // Enum.TryParse is case-sensitive here and also accepts numbers, including
                    // ones that name no member, such as "5".
                    if (node != null && Enum.TryParse(node.InnerText, out uploadType))
                    {
                        s_UploadDefaultType = uploadType;
                    }
                    node = doc.SelectSingleNode("/" + s_sRootElement + "/" + s_sUploadDefaultAlbumPropertyElement);
                    AuthType authType;
                    if (node != null && Enum.TryParse(node.InnerText, out authType))
                    {
                        s_UploadDefaultAlbumProperty = authType;
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("LoadOptions failed: " + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// 把当前选项写回选项文件
        /// </summary>
        public static void SaveOptions()
        {
            lock (s_OptionsLock)
            {
                EnsureLoaded();
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                    XmlElement root = doc.CreateElement(s_sRootElement);
                    doc.AppendChild(root);
                    // bool and enum ToString give "True"/"False" and member names, which the
                    // TryParse calls above read back.
                    AppendOption(root, s_sNotifySaveElement, s_bNotifySave.ToString());
                    AppendOption(root, s_sUploadDefaultTypeElement, s_UploadDefaultType.ToString());
                    AppendOption(root, s_sUploadDefaultAlbumPropertyElement, s_UploadDefaultAlbumProperty.ToString());
                    // Overwrites the whole file; if the app data folder does not exist, the save
                    // fails and is only logged.
                    doc.Save(GetOptionsFilePath());
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("SaveOptions failed: " + ex.Message, true);
                }
            }
        }

        private static void AppendOption(XmlElement root, string sName, string sValue)
        {
            XmlElement element = root.OwnerDocument.CreateElement(sName);
            element.InnerText = sValue;
            root.AppendChild(element);
        }
    }
}
