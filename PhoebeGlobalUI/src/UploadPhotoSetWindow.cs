/*
 * Dialog that collects where and how a photo set is uploaded. The target is either an existing
 * online album picked from a combo box or a new album described in an embedded panel, plus an
 * upload type and an optional text watermark. The constructor fills the combo box from
 * FileManager's album list and adds a leading new-album entry when the default name matches no
 * existing album. Clicking begin-upload validates whichever path is active, copies the results
 * into fields, sets IsOKButtonProperty and hides the window; the results are then read through the
 * public properties. Text and password handlers validate new-album input as the user types.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Threading; 

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// UploadPhotoSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadPhotoSetWindow : AnimationWindow
    {
        #region 私有常量
        private const double m_StoryboardTime = 0.2;
        /// <summary>
        /// Limits checked against the trimmed new-album name and description; Init also cuts a
        /// default name to this name length.
        /// </summary>
        private const int m_iMaxAlbumNameLength = 15;
        private const int m_iMaxAlbumDescLength = 250;
        /// <summary>
        /// Existing album names of this length or more are shown as their first 10 characters plus
        /// "...". For example, a 13-character name becomes 10 characters and an ellipsis.
        /// </summary>
        private const int m_iSelectedMaxAlbumNameLength = 13; 
        #endregion

        #region 字段
        private string m_sNewNetAlbumName;
        private string m_sNewNetAlbumDesc;
        /// <summary>
        /// True when the upload should create a new album. It is set from the panel height, from
        /// the combo selection, or when the window starts with no albums.
        /// </summary>
        private bool m_bIsCreate;
        /// <summary>
        /// Access mode of the new album: 0 public, 1 password, 2 private, or -1 when no access
        /// radio button is checked. These match the suffix choice Init uses for existing albums.
        /// </summary>
        private int m_iNewNetAlbumAuth;
        private string m_sFirstPassword;
        private string m_sSecondPassword;
        private long m_lSelectedAlbumID;
        /// <summary>
        /// 0 for quick upload, 1 for print-translate upload.
        /// </summary>
        private int m_iUpdateType;
        /// <summary>
        /// True when Init put a new-album entry at combo index 0, which shifts every existing album
        /// down one position.
        /// </summary>
        private bool m_bCreateNewAlbum;
        public static SolidColorBrush ColorBrush_NewAlbum_FontColor;
        public static SolidColorBrush ColorBrush_SelectedAlbum_FontColor;
        /// <summary>
        /// Filled by CheckWaterMarkData only when the watermark box is checked and a text watermark
        /// is chosen.
        /// </summary>
        public bool m_IsAddWaterMark;
        public string m_sAddWaterMarkStr;
        #endregion


        #region 构造方法
        public UploadPhotoSetWindow()
        {
            InitializeComponent();
            // Hooked up here so that name, description and password are validated on every edit,
            // not only at upload time.
            UploadNewAlbumControl.NewAlbumNameTextBox.TextChanged += NewAlbumNameTextBox_TextChanged;
            UploadNewAlbumControl.NewAlbumDescTextBox.TextChanged += NewAlbumDescTextBox_TextChanged;
            UploadNewAlbumControl.FirstPasswordTextBox.PasswordChanged += FirstPasswordTextBox_PasswordChanged;
        }

        public UploadPhotoSetWindow(string sDefaultAlbumName,string sAccountName, string sWaterExampleFilePath)
            : this()
        {
            // The property setter writes the name into the new-album name box before Init builds
            // the combo box.
            DefaultAlbumNameProperty = sDefaultAlbumName;
            Init(sDefaultAlbumName);
            this.Title = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoSet_Title");

            PART_AddWaterMarkUserControl.LoginAccountName = sAccountName;
            // The watermark controls and separator are shown only when an example image path is
            // given; an empty or null path collapses them.
            if (!string.IsNullOrEmpty(sWaterExampleFilePath))
            {
                Part_SpliteLine.Visibility = Visibility.Visible;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Visible;
            }
            else
            {
                Part_SpliteLine.Visibility = Visibility.Collapsed;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Collapsed;
            }
            PART_AddWaterMarkUserControl.WaterMarkExampleImagePath = sWaterExampleFilePath;
        }

        /// <summary>
        /// Builds the combo items in reverse source order. Source index i therefore lands at combo
        /// position Count - 1 - i when no new-album entry comes first, and one position later when
        /// it does.
        /// </summary>
        private void Init(string sDefaultAlbumName)
        {
            NetAlbumSelectedComboBox.Focus();

            int index = this.ExistSameNetAlbumName(sDefaultAlbumName);

            if (index == -1)//在u相册昵称中找不到新建相册的相册名,首先添加新建
            {
                if (string.IsNullOrEmpty(sDefaultAlbumName))
                {
                    sDefaultAlbumName = PhoebeGlobalUtil.GetStringByID("SID_UploadDialog_NewAlbum");
                }
                // For example, a 20-character default name keeps its first 15 characters before
                // the create suffix is appended for display.
                if (sDefaultAlbumName.Length > m_iMaxAlbumNameLength)
                {
                    sDefaultAlbumName = sDefaultAlbumName.Substring(0, m_iMaxAlbumNameLength);
                }
                NetAlbumSelectedComboBox.Items.Clear();
                ComboBoxItem cbi = new ComboBoxItem();

                cbi.Content = sDefaultAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_DefaultCreate");
                // The new-album entry carries tag 0; existing entries carry their album ID.
                cbi.Tag = new long();
                NetAlbumSelectedComboBox.Items.Add(cbi);

                m_bCreateNewAlbum = true;
                // This runs while the window is not yet visible, so the SelectionChanged handler
                // ignores this selection and the flag above is set directly.
                NetAlbumSelectedComboBox.SelectedIndex = 0;//为新建相册
                this.UploadNewAlbumControl.DefaultAlbumNameProperty = sDefaultAlbumName; //给相册命令
            }

            //添加u相册中已有数据
            for (int i = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1; i >= 0; --i)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                int iAuth = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[i].AuthrityProperty;

                string sDisplayName = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[i].NetAlbumNameProperty;
                if (sDisplayName.Length >= m_iSelectedMaxAlbumNameLength)//改成14之后窗口布局将被打破
                {
                    sDisplayName = sDisplayName.Substring(0, 10) + "...";
                }

                if (iAuth == 0)
                {
                    cbi.Content = sDisplayName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Public");
                }
                else if (iAuth == 1)
                {
                    cbi.Content = sDisplayName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Passwd");
                }
                else
                {
                    cbi.Content = sDisplayName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Private");
                }

                cbi.Tag = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[i].NetAlbumIDProperty;  //和相册ID一起存储
                NetAlbumSelectedComboBox.Items.Add(cbi);
            }

            if (index != -1)  //存在同样昵称的相册  是u相册中存在的相册
            {
                // Maps the source index back to the reversed combo order. For example, with 5
                // albums and a match at source index 1, the combo selects position 3. No new-album
                // entry exists on this path, so no offset of one applies.
                NetAlbumSelectedComboBox.SelectedIndex = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1 - index;
                m_bCreateNewAlbum = false;
            }
        }  //初始化

        /// <summary>
        /// Exact, case-sensitive comparison. Scanning from the end returns the highest matching
        /// source index, or -1 when nothing matches or the data source is null.
        /// </summary>
        public int ExistSameNetAlbumName(string albumName)
        {
            if (FileManager.UniqueInstance.NetAlbumDataSource != null)
            {
                for (int i = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1; i >= 0; --i)
                {
                    if (FileManager.UniqueInstance.NetAlbumDataSource.DataSource[i].NetAlbumNameProperty == albumName)
                    {
                        return i;
                    }
                }
            }
            return -1;//不存在同样昵称的相册

        }  //判断相册命名是否存在 

        #endregion


        #region 事件处理函数
        /// <summary>新建相册按钮事件
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewAlbumButton_Click(object sender, RoutedEventArgs e)
        {
            // Shows the new-album panel and puts the caret after any existing name, so typing
            // appends to it.
            UploadNewAlbumControl.Visibility = Visibility.Visible;
            UploadNewAlbumControl.NewAlbumNameTextBox.Focus();
            if (UploadNewAlbumControl.NewAlbumNameTextBox.Text.Length >= 0)
            {
                UploadNewAlbumControl.NewAlbumNameTextBox.SelectionStart = UploadNewAlbumControl.NewAlbumNameTextBox.Text.Length;
            }
        }

        /// <summary>开始上传按钮事件
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BeginUpdatePhoto_Click(object sender, RoutedEventArgs e)
        {
            // A new-album panel with height above zero counts as creating a new album. Selecting
            // the auto-added entry at index 0 also forces create mode below.
            if (UploadNewAlbumControl.Height > 0)
            {
                m_bIsCreate = true;
            }
            else
            {
                m_bIsCreate = false;
            }

            if (NetAlbumSelectedComboBox.SelectedIndex == 0 && m_bCreateNewAlbum == true)
            {
                m_bIsCreate = true;
            }

            if (m_bIsCreate)
            {
                //判断新建相册数据的合法性
                this.GetNewAlbumData();
                // GetNewAlbumData must run first, because CheckNewAlbumData validates the fields
                // it fills.
                if (!this.CheckNewAlbumData())
                {
                    return;
                }
            }
            else
            {
                // Create mode never reaches this branch, so index 0 means an existing album only
                // when Init added no new-album entry. CheckSelectedData also stores the selected
                // album's ID as a side effect.
                if (CheckSelectedData() == SeletecdAlbumType.NotSeletecd)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_UploadPhoto_NotSelectAlbum"), NetAlbumSelectedComboBox);
                    return;
                }
                else if (SeletecdAlbumType.NoAlbunm == CheckSelectedData())  //既没有相册 又没新建相册
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_UploadPhoto_NoAlbumExisted"), NetAlbumSelectedComboBox);
                    return;
                }

                //判断上传类型
                if (this.QuickradioButton.IsChecked == true)
                {
                    this.m_iUpdateType = 0;
                }
                if (this.PrintTranslateRadioButton.IsChecked == true)
                {
                    this.m_iUpdateType = 1;
                }
            }

            // The watermark is checked last on both paths, so album errors are reported before
            // watermark errors.
            if (!this.CheckWaterMarkData())
            {
                return;
            }

            // Only a fully validated click gets here; the close button sets this to false instead.
            this.IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void NetAlbumSelectedComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //获取选择相册的ID
            try
            {
                // Selections made by Init in the constructor happen before the window is shown and
                // are skipped here.
                if (this.Visibility != Visibility.Visible)
                {
                    return;
                }
                ComboBox cb = (ComboBox)sender;
                if (e.AddedItems == null || e.AddedItems.Count == 0)
                {
                    return;
                }
                else if (cb.SelectedIndex < 0)
                {
                    return;
                }
                else if (cb.SelectedIndex == 0 && this.m_bCreateNewAlbum == true)
                {
                    // The auto-added entry means create mode. Picking an existing album afterwards
                    // does not clear this flag here, but BeginUpdatePhoto recomputes it.
                    this.IsCreateNewAlbumProperty = true;
                }
                else
                {
                    // Item tags are boxed longs set by Init, so the cast unboxes the album ID.
                    ComboBoxItem item = (ComboBoxItem)cb.Items[cb.SelectedIndex];
                    if (item != null)
                    {
                        m_lSelectedAlbumID = (long)item.Tag;
                    }
                }
            }
            catch (Exception)
            {
            }
           }

        private void WindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void UpdatePhotoSetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the saved default upload type to the radio buttons.
            if (OptionsManager.Upload_DefaultType == UploadPhotoType.QUICKUPLOAD)
            {
                QuickradioButton.IsChecked = true;
            }
            else
            {
                PrintTranslateRadioButton.IsChecked = true;
            }

            int netAlbumCount = NetAlbumDataOperations.GetAlbumCount();
            // With no online albums, the create-album storyboard is started as controllable on
            // this window and create mode is switched on.
            if (netAlbumCount == 0)//没有相册
            {
                #region 根据 options xml 来设置新建相册的状态
                Storyboard sbNewAllbum = this.FindResource("Storyboard_CreateAlbum") as Storyboard;
                if (sbNewAllbum != null)
                {
                    sbNewAllbum.Begin(this, true);
                    m_bIsCreate = true;
                } 
                #endregion
            }
        }

        private void CreateNewAlbumStoryboard_Completed(object sender, EventArgs e)
        {
            #region 根据 options xml 来设置系统选项
            // Picks the access radio button that matches the saved default album access and passes
            // it, with the event name "Click", to HackCallEvent. Any other AuthType value selects
            // nothing.
            if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Public)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PublicAuthRadioButton, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Password)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PasswordAuthRadioButton, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Private)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PrivateAuthRadioButton, "Click", EventArgs.Empty);
            }
            #endregion
        }

        private void NewAlbumNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.NetAlbumTip(UploadNewAlbumControl.NewAlbumNameTextBox, ToolTipEnum.AlbumName);
        }

        private void NewAlbumDescTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            NetAlbumTip(UploadNewAlbumControl.NewAlbumDescTextBox, ToolTipEnum.AlbumDesc);
        }

        private void FirstPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pwBox = sender as PasswordBox;
            // Caps the first password at 12 characters. Pasting 15, for example, keeps the first
            // 12, moves the caret to the end and shows the too-long tip. The rewritten value is 12
            // long, so this check does not trip again for it.
            if (pwBox.Password.Length > 12)
            {
                pwBox.Password = pwBox.Password.Substring(0, 12);
                PhoebeGlobalUtil.SetSelection(pwBox, pwBox.Password.Length, 0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), pwBox);
            }
        }
        #endregion

        #region 数据检测
        /// <summary>
        /// Returns NoAlbunm for an empty combo, and NotSeletecd for no selection, a null tag or the
        /// new-album entry. Otherwise it returns AlbumSuccess after storing the item's ID. Index 0
        /// counts as an existing album only when m_bCreateNewAlbum is false.
        /// </summary>
        private SeletecdAlbumType CheckSelectedData()  //验证选择相册数据合法性
        {
            if (this.NetAlbumSelectedComboBox.SelectedItem == null)
            {
                if (NetAlbumSelectedComboBox.Items.Count < 1)  //没有新建和选择
                {
                    return SeletecdAlbumType.NoAlbunm;
                }
                else  //NetAlbumSelectedComboBox中含有项   但是并没有选择
                {
                    return SeletecdAlbumType.NotSeletecd;
                }
            }
            else if (NetAlbumSelectedComboBox.SelectedIndex > 0)  //已有相册
            {
                ComboBoxItem ci = (ComboBoxItem)NetAlbumSelectedComboBox.Items[NetAlbumSelectedComboBox.SelectedIndex];
                if (ci.Tag != null)
                {
                    m_lSelectedAlbumID = (long)ci.Tag;
                    return SeletecdAlbumType.AlbumSuccess;
                }
                else
                {
                    return SeletecdAlbumType.NotSeletecd;
                }
            }
            else  //新建相册
            {
                if (!this.m_bCreateNewAlbum)  //已有相册  只是需要新建相册
                {
                    ComboBoxItem ci = (ComboBoxItem)NetAlbumSelectedComboBox.Items[NetAlbumSelectedComboBox.SelectedIndex];
                    if (ci.Tag != null)
                    {
                        m_lSelectedAlbumID = (long)ci.Tag;
                        return SeletecdAlbumType.AlbumSuccess;
                    }
                    else
                    {
                        return SeletecdAlbumType.NotSeletecd;
                    }
                }
                else
                {
                    return SeletecdAlbumType.NotSeletecd;
                }
            }

        }//检查选择相册数据

        /// <summary>
        /// 判断新建相册界面填入的数据是否合法
        /// </summary>
        /// <returns>ture:验证成功, false:验证失败</returns>
        private bool CheckNewAlbumData()
        {
            // Field checks run only while the new-album panel has height; otherwise everything is
            // accepted.
            if (UploadNewAlbumControl.Height > 0)  //第一次新建相册
            {
                //判断相册名是否为空
                if (m_sNewNetAlbumName.Length < 1 || m_sNewNetAlbumName.Length > m_iMaxAlbumNameLength)
                {
                    if (UploadNewAlbumControl.Height > 0)
                    {
                        UploadNewAlbumControl.NewAlbumNameTextBox.Focus();
                        NetAlbumTip(UploadNewAlbumControl.NewAlbumNameTextBox, ToolTipEnum.AlbumName);                    
                    }
                    else
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), NetAlbumSelectedComboBox);
                    }
                    return false;
                }
                //判断相册描述是否为空
                if (m_sNewNetAlbumDesc.Length > m_iMaxAlbumDescLength)
                {
                    UploadNewAlbumControl.NewAlbumDescTextBox.Focus();
                    NetAlbumTip(UploadNewAlbumControl.NewAlbumDescTextBox, ToolTipEnum.AlbumDesc);
                    return false;
                }
                // For password albums, the two captured entries must match exactly before
                // emptiness is tested.
                if (m_iNewNetAlbumAuth == 1)//表示认证密码为1
                {
                    //判断两次输入密码是否一致
                    if (m_sFirstPassword != m_sSecondPassword)
                    {
                        UploadNewAlbumControl.SecondPasswordTextBox.Focus();
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), UploadNewAlbumControl.SecondPasswordTextBox);
                        return false;
                    }
                    //判断密码合法性
                    string sFirstPassword = UploadNewAlbumControl.FirstPasswordTextBox.Password.Trim();
                    if (string.IsNullOrEmpty(sFirstPassword))
                    {
                        if (UploadNewAlbumControl.FirstPasswordTextBox.Password.Length > 0)
                        {
                            UploadNewAlbumControl.FirstPasswordTextBox.Focus();
                            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NotAllSpace"), UploadNewAlbumControl.FirstPasswordTextBox);
                        }
                        else
                        {
                            UploadNewAlbumControl.FirstPasswordTextBox.Focus();
                            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EmptyPasswd"), UploadNewAlbumControl.FirstPasswordTextBox);
                        }
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Compares the raw contents of both password boxes. On a mismatch it focuses the second
        /// box and shows the inconsistency tip.
        /// </summary>
        private bool IsSamePassword()
        {
            string sFirstPassword = UploadNewAlbumControl.FirstPasswordTextBox.Password;
            string sSecondPassword = UploadNewAlbumControl.SecondPasswordTextBox.Password;
            if (sFirstPassword != sSecondPassword)
            {
                UploadNewAlbumControl.SecondPasswordTextBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), UploadNewAlbumControl.SecondPasswordTextBox);
                return false;
            }
            return true;
        }  //检查两次输入的密码

        //检查相册的描述和名称数据
        private bool NetAlbumTip(TextBox tTextBox, ToolTipEnum toolTipEnum)
        {
            // Validates the trimmed text. A non-empty, all-whitespace entry gets its own tip;
            // names must be 1 to 15 characters and descriptions at most 250. On success, any
            // ToolTip left on the box is closed and removed. Other enum values return false.
            string curInput = tTextBox.Text.Clone() as string;
            curInput = curInput.Trim();

            if (string.IsNullOrEmpty(curInput) && tTextBox.Text.Length > 0)//表示对象相册名为全是空格     
            {
                if (toolTipEnum == ToolTipEnum.AlbumName)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameAllWhiteSpace"), tTextBox);
                }
                else if (toolTipEnum == ToolTipEnum.AlbumDesc)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescAllWhiteSpace"), tTextBox);
                }
                return false;
            }
            else
            {
                if (toolTipEnum == ToolTipEnum.AlbumName)
                {
                    // An empty box also reaches this branch, since the all-space branch needs some
                    // text, and it is reported as too long or empty.
                    if (curInput.Length <= 0 || curInput.Length > m_iMaxAlbumNameLength)
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), tTextBox);
                        return false;
                    }
                    else
                    {
                        if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                        {
                            (tTextBox.ToolTip as ToolTip).IsOpen = false;
                            tTextBox.ToolTip = null;
                        }
                        return true;
                    }
                }
                else if (toolTipEnum == ToolTipEnum.AlbumDesc)
                {
                    if (curInput.Length > m_iMaxAlbumDescLength)
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescTooLong"), tTextBox);
                        return false;
                    }
                    else
                    {
                        if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                        {
                            (tTextBox.ToolTip as ToolTip).IsOpen = false;
                            tTextBox.ToolTip = null;
                        }
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取新数据
        /// </summary>
        private void GetNewAlbumData()
        {
            //获取相册名称
            m_sNewNetAlbumName = UploadNewAlbumControl.NewAlbumNameTextBox.Text.Trim();
            // The trimmed name goes through ReplaceMidWhiteSpace before the length checks in
            // CheckNewAlbumData see it.
            m_sNewNetAlbumName = PhoebeGlobalUtil.ReplaceMidWhiteSpace(m_sNewNetAlbumName);
            //获取相册描述
            m_sNewNetAlbumDesc = UploadNewAlbumControl.NewAlbumDescTextBox.Text.Trim();
            // Passwords are captured only for password albums, so in other cases PasswordProperty
            // keeps whatever it held before.
            if (UploadNewAlbumControl.PasswordAuthRadioButton.IsChecked == true)
            {
                m_sFirstPassword = UploadNewAlbumControl.FirstPasswordTextBox.Password;
                m_sSecondPassword = UploadNewAlbumControl.SecondPasswordTextBox.Password;
                m_iNewNetAlbumAuth = 1;
            }
            else
            {
                if (UploadNewAlbumControl.PublicAuthRadioButton.IsChecked == true)
                {
                    m_iNewNetAlbumAuth = 0;
                }
                else if (UploadNewAlbumControl.PrivateAuthRadioButton.IsChecked == true)
                {
                    m_iNewNetAlbumAuth = 2;
                }
                else
                {
                    // With -1, CheckNewAlbumData performs no password checks.
                    m_iNewNetAlbumAuth = -1;
                }
            }
            //判断上传类型
            if (this.QuickradioButton.IsChecked == true)
            {
                this.m_iUpdateType = 0;
            }
            if (this.PrintTranslateRadioButton.IsChecked == true)
            {
                this.m_iUpdateType = 1;
            }
        }

        private bool CheckWaterMarkData()
        {
            // Only an explicit false skips the watermark checks, and in that case the watermark
            // fields keep what they held.
            if (PART_AddWaterMarkUserControl.AddWaterMarkCheckBox.IsChecked == false)
            {
                return true;
            }
            if (!PART_AddWaterMarkUserControl.CheckWaterMarkData())
            {
                return false;
            }

            // Non-text watermark types pass validation but leave m_IsAddWaterMark false and the
            // text empty.
            if (PART_AddWaterMarkUserControl.AddWaterMarkTypeProperty == AddTextWaterMarkEnum.TextWaterMark)
            {
                this.m_IsAddWaterMark = true;
                this.m_sAddWaterMarkStr = PART_AddWaterMarkUserControl.WaterMarkText;
            }
            else
            {
                this.m_IsAddWaterMark = false;
                this.m_sAddWaterMarkStr = string.Empty;
            }

            return true;
        } 
        #endregion

        #region 属性
        /// <summary>
        /// 标签：相册昵称
        /// </summary>
        public string NewNetAlbumNameProperty
        {
            get { return m_sNewNetAlbumName; }
            set { m_sNewNetAlbumName = value; }
        }
        /// <summary>
        /// 标签：相册描述
        /// </summary>
        public string NewNetAlbumDescProperty
        {
            get { return m_sNewNetAlbumDesc; }
            set { m_sNewNetAlbumDesc = value; }
        }
        /// <summary>
        /// 标签：是否是新建相册
        /// </summary>
        public bool IsCreateNewAlbumProperty
        {
            get { return m_bIsCreate; }
            set { m_bIsCreate = value; }
        }
        /// <summary>
        /// 新相册密码
        /// </summary>
        public string PasswordProperty
        {
            // Returns the first password exactly as captured by GetNewAlbumData, untrimmed.
            get { return m_sFirstPassword; }
        }
        /// <summary>
        /// 新相册权限
        /// </summary>
        public int NewNetAlbumAuthProperty
        {
            get { return m_iNewNetAlbumAuth; }
            set { m_iNewNetAlbumAuth = value; }
        }

        /// <summary>
        /// 标签：选中相册ID
        /// </summary>
        public long SelectedAlbumIDProperty
        {
            get { return m_lSelectedAlbumID; }
            set { m_lSelectedAlbumID = value; }
        }

        /// <summary>
        /// 标签: 上传类型
        /// </summary>
        public int UpdateTypeProperty
        {
            get { return m_iUpdateType; }
            set { m_iUpdateType = value; }
        }

        private string m_sDefaultNewAlbumName = "";

        /// <summary>
        /// 默认相册名称
        /// </summary>
        public string DefaultAlbumNameProperty
        {
            get
            {
                return m_sDefaultNewAlbumName;
            }
            set
            {
                m_sDefaultNewAlbumName = value;
                // Writing the box text raises its TextChanged handler when the text actually
                // changes, so the new default name is validated immediately.
                UploadNewAlbumControl.NewAlbumNameTextBox.Text = m_sDefaultNewAlbumName;
            }
        }


        private Guid m_GuidFlag;
        public Guid GuidFlagProperty
        {
            get
            {
                return m_GuidFlag;
            }
            set
            {
                m_GuidFlag = value;
            }
        }

        
        #endregion




    }
}
