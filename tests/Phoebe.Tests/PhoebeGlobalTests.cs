/*
 * xUnit tests for thumbnail encoding with a text watermark, per-account watermark texts, forbidden
 * words, the string table, saved options, logging, single-photo download callbacks, print-size
 * cropping and the cached net album list. Each test runs in its own instance with a temporary
 * folder, created in the constructor and removed in Dispose, where MakePhoto writes its generated
 * photos. Tests that touch the application data folder either use GUID-based account names or back
 * up and restore the file they change. GetFreePort also serves the communication tests when they
 * start local servers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Phoebe.Tests
{
    public class PhoebeGlobalTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance. xUnit creates one instance per test, so no two tests share
        /// a folder.
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "PhoebeGlobalTests_" + Guid.NewGuid().ToString("N"));

        public PhoebeGlobalTests()
        {
            Directory.CreateDirectory(m_sFolder);
        }

        public void Dispose()
        {
            // The recursive delete removes every file a test left behind.
            Directory.Delete(m_sFolder, true);
        }

        /// <summary>
        /// 左半红、右半蓝的 JPEG
        /// </summary>
        private string MakePhoto(int nWidth, int nHeight)
        {
            string sPath = Path.Combine(m_sFolder, "photo_" + nWidth + "x" + nHeight + ".jpg");
            using (Bitmap bitmap = new Bitmap(nWidth, nHeight))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The blue half starts at nWidth / 2 and takes the rest, so odd widths are fully
                // covered: a width of 5 gives 2 red and 3 blue columns.
                g.FillRectangle(Brushes.Red, 0, 0, nWidth / 2, nHeight);
                g.FillRectangle(Brushes.Blue, nWidth / 2, 0, nWidth - nWidth / 2, nHeight);
                bitmap.Save(sPath, ImageFormat.Jpeg);
            }
            return sPath;
        }

        private static string[] Encode(string sSrc, string sDest, WATERMARKTYPE type, out ErrorCode errCode, ref string sMD5)
        {
            EncodeSize[] destSize = new EncodeSize[1];
            // One target box of 328 x 220. The photo is fitted inside it with its aspect ratio
            // kept, as the size check in the test shows.
            destSize[0].width = 328;
            destSize[0].height = 220;
            WaterMarkParam param = new WaterMarkParam();
            param.WatermarkType = type;
            param.WordOrPicPath = "WATERMARK TEXT";
            int iAngle;
            // The four angle outputs are not checked, so they all go into one variable.
            return ToThumbnailImage.EncodeThumbnailImages(Guid.NewGuid(), sSrc, sDest, destSize, out iAngle, out iAngle, out iAngle, out iAngle, out errCode, false, param, true, ref sMD5);
        }

        [Fact]
        public void WaterMarkEncoderWritesFittedJpegWithTextAndReportsMissingSource()
        {
            string sSrc = MakePhoto(400, 300);
            string sMD5 = null;
            ErrorCode errCode;
            string[] marked = Encode(sSrc, Path.Combine(m_sFolder, "marked"), WATERMARKTYPE.WORD, out errCode, ref sMD5);
            Assert.Equal(ErrorCode.PGERR_SUCCESS, errCode);
            // 32 characters, the length of an MD5 digest written in hexadecimal.
            Assert.Equal(32, sMD5.Length);
            string sPlainMD5 = null;
            string[] plain = Encode(sSrc, Path.Combine(m_sFolder, "plain"), WATERMARKTYPE.NONE, out errCode, ref sPlainMD5);
            // Watermarked and plain output of the same photo must give different MD5 values.
            Assert.NotEqual(sMD5, sPlainMD5);

            using (Bitmap markedImage = new Bitmap(marked[0]))
            using (Bitmap plainImage = new Bitmap(plain[0]))
            {
                // 400 x 300 fitted into 328 x 220: height is the limit, 220 / 300 = 0.733, and 400
                // x 0.733 = 293.3, which becomes 293.
                Assert.Equal(new Size(293, 220), markedImage.Size);
                int nDiffering = 0;
                for (int y = 0; y < markedImage.Height; y++)
                {
                    for (int x = 0; x < markedImage.Width; x++)
                    {
                        Color a = markedImage.GetPixel(x, y);
                        Color b = plainImage.GetPixel(x, y);
                        // Only a summed channel difference above 60 counts, which ignores small
                        // JPEG noise between two encodings of the same photo.
                        if (Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) > 60)
                        {
                            nDiffering++;
                        }
                    }
                }
                Assert.True(nDiffering > 100, "watermark pixels: " + nDiffering);
            }

            // A source that does not exist must give an error code and an empty result array.
            string[] missing = Encode(Path.Combine(m_sFolder, "none.jpg"), m_sFolder, WATERMARKTYPE.WORD, out errCode, ref sMD5);
            Assert.NotEqual(ErrorCode.PGERR_SUCCESS, errCode);
            Assert.Empty(missing);
        }

        [Fact]
        public void SavedWaterMarkTextsComeBackForTheirAccountOnly()
        {
            // Fresh GUID-based account names start with no saved texts and cannot clash with real
            // users or other runs.
            string sAccount = "wm_" + Guid.NewGuid().ToString("N") + "@mailhost.example";
            string sOther = "wm_" + Guid.NewGuid().ToString("N") + "@mailhost.example";
            AddWaterMarkAssistant assistant = AddWaterMarkAssistant.UniqueInstance;
            try
            {
                assistant.LoadUsedWaterMarkText(sAccount);
                Assert.Empty(assistant.UsedWaterTextList);
                // Inserting at 0 puts the newest text first, which is the order expected after
                // reloading.
                assistant.UsedWaterTextList.Insert(0, "第一条");
                assistant.UsedWaterTextList.Insert(0, "second text");
                assistant.SaveUsedWaterMarkText(sAccount);

                // The assistant is one shared instance, so loading another account must replace
                // the list, not add to it.
                assistant.LoadUsedWaterMarkText(sOther);
                Assert.Empty(assistant.UsedWaterTextList);
                assistant.LoadUsedWaterMarkText(sAccount);
                Assert.Equal(new string[] { "second text", "第一条" }, assistant.UsedWaterTextList.ToArray());
            }
            finally
            {
                // Removes the per-account folder under the application data Users folder, if
                // saving created it.
                string sUserFolder = Path.Combine(Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Users"), sAccount);
                if (Directory.Exists(sUserFolder))
                {
                    Directory.Delete(sUserFolder, true);
                }
            }
        }

        [Fact]
        public void ForbiddenWordsAreFound()
        {
            Assert.True(KeyWordsManage.IsCheckWords("这里有赌博广告"));
            // Text without any listed word, here a web address, must not be flagged.
            Assert.False(KeyWordsManage.IsCheckWords("http://photo.example/alice"));
        }

        [Fact]
        public void StringTableGivesTextAndUnknownIDItself()
        {
            Assert.Equal("确定", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"));
            // The scale string takes a format argument, so 50 fills its placeholder.
            Assert.Equal("缩放：50%", string.Format(PhoebeGlobalUtil.GetStringByID("SID_EditPhotoMapControl_Scale"), 50));
            // An unknown ID is returned unchanged instead of failing.
            Assert.Equal("SID_No_Such_ID", PhoebeGlobalUtil.GetStringByID("SID_No_Such_ID"));
        }

        [Fact]
        public void SavedOptionsAreReadBack()
        {
            string sPath = Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Options.xml");
            string sBackup = File.Exists(sPath) ? File.ReadAllText(sPath) : null;
            try
            {
                OptionsManager.NotifySave = false;
                OptionsManager.Upload_DefaultType = UploadPhotoType.PRINTUPLOAD;
                OptionsManager.Upload_DefaultAlbumProperty = AuthType.Password;
                OptionsManager.SaveOptions();

                // Each value set here differs from the saved one, so a pass after LoadOptions
                // shows the values came from the file.
                OptionsManager.NotifySave = true;
                OptionsManager.Upload_DefaultAlbumProperty = AuthType.Public;
                OptionsManager.LoadOptions();
                Assert.False(OptionsManager.NotifySave);
                Assert.Equal(UploadPhotoType.PRINTUPLOAD, OptionsManager.Upload_DefaultType);
                Assert.Equal(AuthType.Password, OptionsManager.Upload_DefaultAlbumProperty);

                // With no options file, LoadOptions must fall back to the default, which is true
                // for NotifySave.
                File.Delete(sPath);
                OptionsManager.LoadOptions();
                Assert.True(OptionsManager.NotifySave);
            }
            finally
            {
                if (sBackup != null)
                {
                    File.WriteAllText(sPath, sBackup);
                }
                else if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
                // Reloading after the restore puts the real options back into the static
                // OptionsManager state.
                OptionsManager.LoadOptions();
            }
        }

        [Fact]
        public void LogLineIsAppended()
        {
            string sMsg = "log test " + Guid.NewGuid().ToString("N");
            // The true argument marks the line as an error, which gives the [ERROR] prefix. The
            // GUID keeps earlier log lines from matching.
            PhoebeGlobalTrace.WriteMsgLog(sMsg, true);
            string sLog = File.ReadAllText(Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Phoebe.log"));
            Assert.Contains("[ERROR] " + sMsg, sLog);
        }

        internal static int GetFreePort()
        {
            // Port 0 makes the system pick a free loopback port, and stopping the listener
            // releases that port for the caller to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        private static DelegateBasePostArgs Download(string sUrl, string sFolder, out bool bFinished)
        {
            DelegateBasePostArgs result = null;
            bool bDone = false;
            ManualResetEvent called = new ManualResetEvent(false);
            // The first delegate is the finished callback and the second is the error callback;
            // bDone records which one fired.
            NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(sUrl, OperationType.PointMF, 7, 42, sFolder, "",
                delegate(DelegateBasePostArgs args) { result = args; bDone = true; called.Set(); },
                delegate(DelegateBasePostArgs args) { result = args; bDone = false; called.Set(); });
            Assert.True(called.WaitOne(20000));
            bFinished = bDone;
            return result;
        }

        [Fact]
        public void DownloadReachesFinishedCallbackAndBadUrlTheErrorCallback()
        {
            byte[] content = File.ReadAllBytes(MakePhoto(40, 30));
            int nPort = GetFreePort();
            string sPrefix = "http://127.0.0.1:" + nPort + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(sPrefix);
            listener.Start();
            // Serves one request with the photo's bytes, then ends. A background thread does not
            // keep the test process alive if no request comes.
            Thread server = new Thread(delegate()
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.OutputStream.Write(content, 0, content.Length);
                context.Response.Close();
            });
            server.IsBackground = true;
            server.Start();
            try
            {
                string sCache = Path.Combine(m_sFolder, "Caches");
                bool bFinished;
                DelegateBasePostArgs args = Download(sPrefix + "album/photo.jpg", sCache, out bFinished);
                Assert.True(bFinished);
                // The finished callback carries the saved path, which must be in the cache folder
                // and hold exactly the served bytes.
                string sSaved = ((CropDownloadArgs)args).m_CropDownloadPath;
                Assert.Equal(sCache, Path.GetDirectoryName(sSaved));
                Assert.Equal(content, File.ReadAllBytes(sSaved));
            }
            finally
            {
                listener.Stop();
            }

            bool bBadFinished;
            // A new free port with no listener makes the request fail, which must reach the error
            // callback.
            Download("http://127.0.0.1:" + GetFreePort() + "/missing.jpg", m_sFolder, out bBadFinished);
            Assert.False(bBadFinished);
        }

        [Fact]
        public void CropbyUserGivesPrintSizedCropOfTheFrame()
        {
            CropPhoto photo = new CropPhoto();
            photo.OriPhotoPath = MakePhoto(800, 600);
            PhotoState state = photo.CropPhotoState;
            state.StatePhotoRuly = new PhotoRuly(PhotoSize.PHOTO4, 30.0, 80.0, true);
            state.CroppedState = CropType.SettingbyUser;
            // 照片显示为 1600 宽：裁剪框 (20, 20) 起，约 305 x 229 显示单位，即原图左上约 152 x 114 像素，全在红色一半
            state.RelativewithCanvasRect = new System.Windows.Rect(0, 0, 1600, 1200);
            state.RecralativetoImageX = 20;
            state.RecralativetoImageY = 20;

            photo.CropbyUser(state);

            // Whatever the frame, the crop is scaled to the print size's pixel dimensions.
            Assert.Equal((int)state.StatePhotoRuly.PixelWidth, photo.CropPhotoImage.Width);
            Assert.Equal((int)state.StatePhotoRuly.PixelHeight, photo.CropPhotoImage.Height);
            Color corner = photo.CropPhotoImage.GetPixel(photo.CropPhotoImage.Width - 5, photo.CropPhotoImage.Height - 5);
            // Near its bottom-right, the crop must still be red; the thresholds are loose to allow
            // for JPEG colour shifts.
            Assert.True(corner.R > 200 && corner.B < 60, corner.ToString());

            // 转 90 度后裁剪框在原图中宽高互换，结果仍是冲印尺寸
            state.RotateAngle = 90;
            state.RecralativetoImageX = 1000;
            photo.CropbyUser(state);
            Assert.Equal((int)state.StatePhotoRuly.PixelWidth, photo.CropPhotoImage.Width);
            // The crop's top-left pixel must now be blue, so the frame has landed in the right
            // half of the original.
            Color blue = photo.CropPhotoImage.GetPixel(5, 5);
            Assert.True(blue.B > 200 && blue.R < 60, blue.ToString());
        }

        [Fact]
        public void NetAlbumListIsReadForTheSignedInAccount()
        {
            string sAccount = "album_" + Guid.NewGuid().ToString("N") + "@mailhost.example";
            // The album list is read from Users/<account>/Caches in the application data folder,
            // so the test writes its own file there.
            string sCaches = Path.Combine(Path.Combine(Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Users"), sAccount), "Caches");
            Directory.CreateDirectory(sCaches);
            File.WriteAllText(Path.Combine(sCaches, XmlConstStringDefine.sNet_AlbumListFileName),
                "<NetAlbumList><Album id=\"11\" name=\"旅行\" authority=\"1\"><Photo id=\"501\" mfurl=\"http://photo.example/501.jpg\" /></Album>"
                + "<Album id=\"12\" name=\"家人\" authority=\"0\" /></NetAlbumList>");
            try
            {
                // With no signed-in account, the data source is empty even though a file exists
                // for another account.
                NetAlbumDataOperations.s_sAccountName = null;
                Assert.Empty(NetAlbumDataOperations.GetNetAlbumDataSource().DataSource);

                NetAlbumDataOperations.s_sAccountName = sAccount;
                NetAlbumListDataSource albums = NetAlbumDataOperations.GetNetAlbumDataSource();
                Assert.Equal(2, NetAlbumDataOperations.GetAlbumCount());
                Assert.Equal("旅行", albums.DataSource[0].NetAlbumNameProperty);
                Assert.Equal(1, albums.DataSource[0].AuthrityProperty);
                // Albums come back in file order, and photo 501 maps to album 11, which contains
                // it.
                Assert.Equal(12L, albums.DataSource[1].NetAlbumIDProperty);
                Assert.Equal(11L, NetAlbumDataOperations.GetAlbumIDFromPhotoID(501));
                Assert.Equal("http://photo.example/501.jpg", NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(501, XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute));
                // A photo attribute absent from the file gives null.
                Assert.Null(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(501, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute));
            }
            finally
            {
                NetAlbumDataOperations.s_sAccountName = null;
                // Removes the whole per-account folder, the parent of Caches.
                Directory.Delete(Path.GetDirectoryName(sCaches), true);
            }
        }
    }
}
