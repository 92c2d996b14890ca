/*
 * xUnit tests for the communication layer: password encryption keyed by user name, reading JPEG
 * sizes, logging in against a local sign-in stub, reading saved login settings, and starting and
 * stopping the sync maintenance thread. Some tests touch shared state, such as static account
 * fields and files in the application data folder, and they restore or reset it in finally blocks.
 * The Login helper turns the asynchronous TryLogin callbacks into a blocking call.
 * StartSignInServer waits for the stub's ready line before any request is sent.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.Communication.Properties;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Phoebe.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void SavedPasswordDecryptsOnlyWithItsUserName()
        {
            string sEncrypted = StringEncryptHelper.StringEncrypt("secret pass", "alice@mailhost.example");

            Assert.NotEqual("secret pass", sEncrypted);
            Assert.Equal("secret pass", StringEncryptHelper.StringDecrypt(sEncrypted, "alice@mailhost.example"));
            // Decrypting with a different user name must not give the plain text back, so the user
            // name acts as the key.
            Assert.NotEqual("secret pass", StringEncryptHelper.StringDecrypt(sEncrypted, "bob@mailhost.example"));
        }

        [Fact]
        public void GetSizeReadsJpegSizeAndGivesZeroForMissingFile()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "PhoebeTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            try
            {
                foreach (Size expected in new Size[] { new Size(64, 48), new Size(300, 517) })
                {
                    // Each file is named after its width, so the two sizes get separate files.
                    string sPath = Path.Combine(sFolder, expected.Width + ".jpg");
                    using (Bitmap bitmap = new Bitmap(expected.Width, expected.Height))
                    {
                        bitmap.Save(sPath, ImageFormat.Jpeg);
                    }
                    Assert.Equal(expected, CommunicationUtil.GetSize(sPath));
                }
                // A missing file yields 0 x 0 rather than an exception.
                Assert.Equal(new Size(0, 0), CommunicationUtil.GetSize(Path.Combine(sFolder, "missing.jpg")));
            }
            finally
            {
                Directory.Delete(sFolder, true);
            }
        }

        [Fact]
        public void TryLoginAgainstSignInServer()
        {
            int nPort = PhoebeGlobalTests.GetFreePort();
            Process server = StartSignInServer(nPort);
            try
            {
                // The stub listens on a free local port, so the URL is pointed at it before any
                // login.
                Settings.SignInServerUrl = "http://127.0.0.1:" + nPort + "/";

                DelegateBasePostArgs answer = Login("demo", "demo123");
                LoginDoneArgs done = Assert.IsType<LoginDoneArgs>(answer);
                Assert.Equal(LoginStatus.LoggedInSuccess, done.m_status);
                // The stub prints one line per login, and reading that line checks that it saw the
                // same user and issued the token the client received.
                Assert.Equal("login demo OK " + done.m_sToken, server.StandardOutput.ReadLine());
                // A successful login also fills the static account fields, which the finally block
                // resets for later tests.
                Assert.True(AccountInfo.IsLoginIn());
                Assert.Equal("demo", AccountInfo.m_sFullusername);
                Assert.Equal("demo", NetAlbumDataOperations.s_sAccountName);

                LoginErrorArgs wrong = Assert.IsType<LoginErrorArgs>(Login("demo", "wrong"));
                Assert.Equal(ErrorCode.PGERR_PASSWORD_ERROR, wrong.m_errorCode);
                Assert.Equal("login demo ERR PasswordError", server.StandardOutput.ReadLine());
            }
            finally
            {
                // Killing the stub and waiting for it to exit closes the port, so the login after
                // this block must report a network failure.
                server.Kill();
                server.WaitForExit();
                AccountInfo.m_sToken = string.Empty;
                NetAlbumDataOperations.s_sAccountName = null;
            }

            // 服务器不在: 网络错误
            LoginErrorArgs unreachable = Assert.IsType<LoginErrorArgs>(Login("demo", "demo123"));
            Assert.Equal(ErrorCode.PGERR_NETWORK_FAILED, unreachable.m_errorCode);
        }

        [Fact]
        public void ReadDefaultUserInfoReadsSavedUser()
        {
            string sPath = Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), LoginAssistant.UsersInfoFileName);
            string sBackup = File.Exists(sPath) ? File.ReadAllText(sPath) : null;
            try
            {
                // The default user is the second entry, so the lookup must go by sDefaultUserName
                // and not by list order.
                UsersInfo usersInfo = new UsersInfo();
                usersInfo.sDefaultUserName = "alice@mailhost.example";
                usersInfo.bIsAutoLogin = true;
                usersInfo.UserInfoList.Add(new UserInfo { sUserName = "bob@mailhost.example", sPasswdinReg = StringEncryptHelper.StringEncrypt("bobpass", "bob@mailhost.example") });
                usersInfo.UserInfoList.Add(new UserInfo { sUserName = "alice@mailhost.example", sPasswdinReg = StringEncryptHelper.StringEncrypt("alicepass", "alice@mailhost.example"), bIsShowPsw = true });
                using (FileStream stream = new FileStream(sPath, FileMode.Create))
                {
                    new XmlSerializer(typeof(UsersInfo)).Serialize(stream, usersInfo);
                }

                string sUserName, sPassword;
                bool bIsKeepPassword, bIsAutoLogin;
                LoginAssistant.ReadDefaultUserInfo(out sUserName, out sPassword, out bIsKeepPassword, out bIsAutoLogin);

                Assert.Equal("alice@mailhost.example", sUserName);
                // The returned password is still encrypted, so it is checked by decrypting it with
                // the user name.
                Assert.Equal("alicepass", StringEncryptHelper.StringDecrypt(sPassword, sUserName));
                Assert.True(bIsKeepPassword);
                Assert.True(bIsAutoLogin);
            }
            finally
            {
                // Restores the user file that existed before the test, or removes the one written
                // here.
                if (sBackup != null)
                    File.WriteAllText(sPath, sBackup);
                else
                    File.Delete(sPath);
            }
        }

        [Fact]
        public void SynMaintainThreadStartsAndStops()
        {
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent ended = new ManualResetEvent(false);

            // The worker loops forever and signals both on entry and in its finally block.
            Assert.True(CommunicationUtil.BeginSynMaintain(delegate()
            {
                try
                {
                    started.Set();
                    while (true)
                        Thread.Sleep(20);
                }
                finally
                {
                    ended.Set();
                }
            }));
            Assert.True(started.WaitOne(5000));

            Assert.True(CommunicationUtil.StopSynMaintain());
            // A zero timeout, so the worker's finally block must already have run by the time
            // StopSynMaintain returns.
            Assert.True(ended.WaitOne(0));
        }

        // 登录并等待应答 (done 或 error)
        private static DelegateBasePostArgs Login(string sUser, string sPassword)
        {
            DelegateBasePostArgs answer = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            // One callback serves both success and error, so the caller gets whichever answer
            // arrives, waiting at most 20 seconds.
            GlobalDelegateWithArgs callback = delegate(DelegateBasePostArgs args)
            {
                answer = args;
                answered.Set();
            };
            LoginAssistant.UniqueInstance.TryLogin(sUser, sPassword, callback, callback);
            Assert.True(answered.WaitOne(20000));
            return answer;
        }

        // python3 stubs/SignInServer/signin_server.py <port>, from the repository root
        private static Process StartSignInServer(int nPort)
        {
            string sRoot = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until it finds the solution file, whose folder
            // is the root that the script path is relative to.
            while (!File.Exists(Path.Combine(sRoot, "Phoebe.sln")))
                sRoot = Path.GetDirectoryName(sRoot.TrimEnd(Path.DirectorySeparatorChar));
            ProcessStartInfo info = new ProcessStartInfo("python3",
                Path.Combine(sRoot, "stubs", "SignInServer", "signin_server.py") + " " + nPort);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process server = Process.Start(info);
            // Reading the first output line blocks until the stub is listening, so logins never
            // race its start-up.
            Assert.Equal("listening on 127.0.0.1:" + nPort, server.StandardOutput.ReadLine());
            return server;
        }
    }
}
