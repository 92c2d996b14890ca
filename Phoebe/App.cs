/*
 * Starts the WPF application. It builds a main window with a caption bar over an empty grid,
 * attaches the tray-style menu both as the window's right-click menu and under the resource key
 * the login code looks up, and registers the bring-to-top callback for the Communication library.
 * It then reads the saved default user and starts a silent login when auto-login is set. Finally
 * it acts on the command line: a single path opens an editor in the grid, "/print" opens the crop
 * dialog for a fixed print size, and "/upload" waits for sign-in before showing the upload dialog.
 * Closing the window passes through MainWindow_Closing, which can cancel it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhotoEdit.CommonDialog;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 程序入口：主窗口(标题栏 + 照片编辑控件)、静默登录，以及命令行
    ///   Phoebe.exe &lt;photo&gt;          在编辑器中打开照片
    ///   Phoebe.exe /print &lt;photo&gt;   打开冲印裁剪窗口
    ///   Phoebe.exe /upload &lt;photo&gt;  打开上传设置窗口
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Editors are added to m_ContentGrid, and MainWindow_Closing scans its children for
        /// unsaved work.
        /// </summary>
        private Window m_MainWindow;
        private Grid m_ContentGrid;

        [STAThread]
        public static void Main(string[] args)
        {
            App app = new App();
            // The process ends when m_MainWindow closes, so cancelling that close in
            // MainWindow_Closing is what keeps the application running.
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // OnStart receives the command line through StartupEventArgs.Args, and it runs once
            // Run has started the dispatcher, so the windows it shows have a working message loop.
            app.Startup += (s, e) => app.OnStart(e.Args);
            app.Run();
        }

        private void OnStart(string[] args)
        {
            UICaption caption = new UICaption();
            // The caption's close button closes the window the same way the exit menu item does,
            // so both go through the unsaved-changes check.
            caption.m_CloseButtonDelegate = new GlobalDelegateWithNoArgs(() => m_MainWindow.Close());
            // The caption is docked at the top, and the grid, added last, fills the remaining
            // space because DockPanel fills with its last child by default.
            DockPanel.SetDock(caption, Dock.Top);
            m_ContentGrid = new Grid();
            DockPanel panel = new DockPanel();
            panel.Children.Add(caption);
            panel.Children.Add(m_ContentGrid);

            m_MainWindow = new Window();
            m_MainWindow.Title = "Phoebe";
            m_MainWindow.Width = 1024;
            m_MainWindow.Height = 720;
            m_MainWindow.Content = panel;
            m_MainWindow.StateChanged += caption.OnWindowStateChanged;
            m_MainWindow.Closing += MainWindow_Closing;
            // 没有托盘图标：托盘菜单也作主窗口的右键菜单，登录项才点得到
            m_MainWindow.ContextMenu = CreateTrayIconContextMenu();
            // The same menu object is stored under the key LoginAssistant.SetMenuandLinkTextEnable
            // reads from Application.Current.MainWindow. Together with setting this.MainWindow on
            // the next line, this lets a finished login disable the item the user actually sees.
            m_MainWindow.Resources["TrayIconContextMenu"] = m_MainWindow.ContextMenu;
            this.MainWindow = m_MainWindow;
            m_MainWindow.Show();

            // Lets Communication code bring this window forward without holding a reference to
            // App.
            CommunicationAccessPhoebe.m_BringWindowToTopDelegate = new GlobalDelegateWithNoArgs(BringWindowToTop);

            string sUserName, sPassword;
            bool bKeepPassword, bAutoLogin;
            // Only the auto-login flag is acted on here. It starts the silent login and also
            // decides whether "/upload" waits for it.
            LoginAssistant.ReadDefaultUserInfo(out sUserName, out sPassword, out bKeepPassword, out bAutoLogin);
            if (bAutoLogin)
            {
                new LoginwithoutWindow().DoAutoLogin(true);
            }

            // Any other argument count or switch opens nothing. GetFullPath resolves a relative
            // path against the current directory, so "a.jpg" becomes a full path before use.
            if (args.Length == 1)
            {
                OpenEditor(Path.GetFullPath(args[0]));
            }
            else if (args.Length == 2 && args[0] == "/print")
            {
                OpenPrintCrop(Path.GetFullPath(args[1]));
            }
            else if (args.Length == 2 && args[0] == "/upload")
            {
                OpenUploadSetWhenSignedIn(Path.GetFullPath(args[1]), bAutoLogin);
            }
        }

        // 托盘菜单：第 2 项为登录，登录成功后由 LoginwithoutWindow 置为无效
        private ContextMenu CreateTrayIconContextMenu()
        {
            // The order matters: the login item must stay at index 2, because LoginAssistant
            // enables and disables it by position.
            ContextMenu menu = new ContextMenu();
            MenuItem showItem = new MenuItem { Header = "打开主窗口" };
            showItem.Click += (s, e) => BringWindowToTop();
            MenuItem editItem = new MenuItem { Header = "照片编辑", IsEnabled = false };
            MenuItem loginItem = new MenuItem { Header = "登录" };
            loginItem.Click += (s, e) => new LoginwithoutWindow().DoAutoLogin(false);
            MenuItem exitItem = new MenuItem { Header = "退出" };
            exitItem.Click += (s, e) => m_MainWindow.Close();
            menu.Items.Add(showItem);
            menu.Items.Add(editItem);
            menu.Items.Add(loginItem);
            menu.Items.Add(exitItem);
            return menu;
        }

        // 关闭主窗口时，编辑器有未保存的修改则像返回按钮一样询问：取消不关闭，保存则先保存
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each unsaved editor gets its own dialog in turn. The first dialog that is not
            // confirmed cancels the close and stops, so later editors are not asked, and any saves
            // made before that point remain.
            foreach (UIElement child in m_ContentGrid.Children)
            {
                PhotoEditControl editor = child as PhotoEditControl;
                if (editor == null || editor.HasSaved)
                {
                    continue;
                }
                EditAbortWindow editAbortWindow = new EditAbortWindow(editor.Filename);
                editAbortWindow.Owner = m_MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(editAbortWindow);
                editAbortWindow.ShowWindowAnimation();
                // ShowDialog returns a nullable bool, and only true continues; false, or a dialog
                // closed without a result, keeps the window open.
                if (editAbortWindow.ShowDialog() != true)
                {
                    e.Cancel = true;
                    return;
                }
                // Confirming without the save choice lets the close continue and discards that
                // editor's changes.
                if (editAbortWindow.NeedSaveFile)
                {
                    editor.SaveCurrentEditFile();
                }
            }
        }

        private void BringWindowToTop()
        {
            // Activate does not change WindowState, so a minimized window is restored first.
            if (m_MainWindow.WindowState == WindowState.Minimized)
            {
                m_MainWindow.WindowState = WindowState.Normal;
            }
            m_MainWindow.Activate();
        }

        private void OpenEditor(string sPhotoPath)
        {
            // 照片在控件载入前给出：编辑区载入时从编辑列表中取出并显示
            PhotoEditControl editor = new PhotoEditControl();
            editor.Filename = sPhotoPath;
            editor.Focusable = true;
            // Focus is requested on Loaded because an element not yet in the visual tree cannot
            // take keyboard focus.
            editor.Loaded += (s, e) => editor.Focus();
            // When the editor raises RemoveControlEvent, it cleans up first and is then removed
            // from the grid, so the closing check no longer considers it.
            editor.AddHandler(PhotoControlBase.RemoveControlEvent, new RoutedEventHandler((s, e) =>
            {
                editor.OnRemoveControl(e);
                m_ContentGrid.Children.Remove(editor);
            }));
            m_ContentGrid.Children.Add(editor);
        }

        private void OpenPrintCrop(string sPhotoPath)
        {
            // The frame is used only for its pixel size; the cropping itself reloads the file in
            // CropbyUser.
            BitmapFrame frame = BitmapFrame.Create(new Uri(sPhotoPath), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
            CropPhoto cropPhoto = new CropPhoto();
            cropPhoto.OriPhotoPath = sPhotoPath;
            cropPhoto.OriAlbumType = AlbumType.PHOEBE;
            cropPhoto.OriSize = new Size(frame.PixelWidth, frame.PixelHeight);
            // With PHOTO4, 30 screen pixels per cm, 80 print pixels per cm and landscape, the
            // sides are 10.16 cm by 7.62 cm. That gives a frame of 304.8 by 228.6 screen pixels
            // and a target of 813 by 610 print pixels.
            cropPhoto.CropPhotoState.StatePhotoRuly = new PhotoRuly(PhotoSize.PHOTO4, 30.0, 80.0, true);
            // SettingCommited is not CutCommited, so CropbyUser cuts a rectangle. With zero
            // offsets, no rotation and an empty display rect (ratio 1), it takes the top-left 305
            // by 229 pixels of the original and stretches them to 813 by 610.
            cropPhoto.CropPhotoState.CroppedState = CropType.SettingCommited;
            // The tip is set when either side falls short of the print pixels; for example, an 800
            // by 1200 photo is flagged because 800 is less than 813.
            cropPhoto.IsNeedPixelEnoughTip = frame.PixelWidth < cropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth
                || frame.PixelHeight < cropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
            cropPhoto.CropbyUser(cropPhoto.CropPhotoState);

            EditPhotoWindow win = new EditPhotoWindow(cropPhoto);
            win.Owner = m_MainWindow;
            win.ShowWindowAnimation();
            if (win.ShowDialog() == true)
            {
                PhoebeGlobalTrace.WriteMsgLog("Print crop kept: " + sPhotoPath + " " + cropPhoto.CropPhotoImage.Width + "x" + cropPhoto.CropPhotoImage.Height, false);
            }
        }

        // 自动登录时等登录应答(最多 15 秒)再打开上传窗口，窗口列出登录帐号的相册
        private void OpenUploadSetWhenSignedIn(string sPhotoPath, bool bWaitLogin)
        {
            // Without auto-login the deadline is already past, so the first tick, about 200 ms
            // later, opens the dialog at once. With auto-login the dialog opens as soon as a token
            // exists, or after 15 seconds with whatever account name AccountInfo holds, possibly
            // empty.
            DateTime deadline = DateTime.Now.AddSeconds(bWaitLogin ? 15 : 0);
            // A DispatcherTimer ticks on the UI thread, so the dialog can be created there while
            // AccountInfo is written by the login thread.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            timer.Tick += (s, e) =>
            {
                if (AccountInfo.IsLoginIn() || DateTime.Now >= deadline)
                {
                    // The timer is stopped before ShowDialog because the dispatcher keeps pumping
                    // during a modal dialog; further ticks would otherwise open more dialogs.
                    timer.Stop();
                    OpenUploadSet(sPhotoPath);
                }
            };
            timer.Start();
        }

        private void OpenUploadSet(string sPhotoPath)
        {
            // The first argument is the name of the folder holding the photo; for example,
            // D:\Pics\Trip\a.jpg gives "Trip".
            UploadPhotoSetWindow win = new UploadPhotoSetWindow(Path.GetFileName(Path.GetDirectoryName(sPhotoPath)), AccountInfo.m_sFullusername, sPhotoPath);
            win.Owner = m_MainWindow;
            win.ShowWindowAnimation();
            if (win.ShowDialog() != true)
            {
                return;
            }
            // An album name is passed only when a new album is to be created; otherwise it is null
            // and AlbumID selects the existing album.
            PrintUploadArgs args = new PrintUploadArgs(win.IsCreateNewAlbumProperty ? win.NewNetAlbumNameProperty : null, PrintUploadDest.NetAlbum);
            args.AlbumID = win.SelectedAlbumIDProperty;
            args.NewAlbumDesc = win.NewNetAlbumDescProperty;
            args.NewAlbumAuth = win.NewNetAlbumAuthProperty;
            args.Password = win.PasswordProperty;
            args.UploadOriPhoto = (UploadPhotoType)win.UpdateTypeProperty;
            // The choices are only logged, and the watermark text is empty when the watermark is
            // off.
            PhoebeGlobalTrace.WriteMsgLog(string.Format("Upload {0}: album {1} \"{2}\" auth {3} type {4} watermark \"{5}\"",
                sPhotoPath, args.AlbumID, args.AlbumName, args.NewAlbumAuth, args.UploadOriPhoto, win.m_IsAddWaterMark ? win.m_sAddWaterMarkStr : ""), false);
        }
    }
}
