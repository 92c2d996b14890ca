/*
 * Lets the user switch on a text watermark with a checkbox, pick or type its text in an editable
 * combo box, preview it on a sample image in a popup, and validate and remember the text per
 * account. Turning the checkbox on runs the open storyboard and fills the combo box from the
 * account's recently used texts plus entries built from the account name. The combo box's inner
 * text box is only found once the control has loaded, so the key, focus and validation code
 * depends on Loaded having run first. Hovering the example label encodes a watermarked thumbnail
 * into one fixed temp file, and m_IsNeedCalculateWaterMarkExample lets later hovers reuse that
 * file until the text changes. CheckWaterMarkData is the final check, and it updates the shared
 * recent-text list held by AddWaterMarkAssistant.UniqueInstance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public partial class AddWaterMarkUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Inner editable text box of the combo box; it stays null until the Loaded handler finds
        /// it in the template.
        /// </summary>
        TextBox editTxtBox;
        /// <summary>
        /// The preview canvas size is both the encode target for the thumbnail and the box the
        /// popup image is fitted and centred in.
        /// </summary>
        private const int m_CanvasWidth = 328;
        private const int m_CanvasHeight = 220;
        private bool m_IsCtrlKeyPress = false;
        /// <summary>
        /// The length cap is enforced twice: by raw character count while typing, and by
        /// PhoebeGlobalUtil.GetChineseCharactersToCharLength in JudegWaterMarkTextLength.
        /// </summary>
        private int m_iMaxTextWaterMarkLength = 36;
        /// <summary>
        /// This flag marks the cached preview file as stale. The WaterMarkText setter sets it, and
        /// only a successful move of a new encode clears it.
        /// </summary>
        private bool m_IsNeedCalculateWaterMarkExample = true;
        private string m_sWaterMarkText = string.Empty;
        /// <summary>
        /// This must be set before LoadComboBoxItem or CheckWaterMarkData, because both read and
        /// save the recent-text list under this name.
        /// </summary>
        public string LoginAccountName {
            get { return m_sLoginAccountName;}
            set { m_sLoginAccountName = value;}
        }
        private string m_sLoginAccountName = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;

        public string WaterMarkText
        {
            get
            {
                return m_sWaterMarkText;
            }

            set
            {
                // A new text needs a new preview.
                if (m_sWaterMarkText != value)
                {
                    m_IsNeedCalculateWaterMarkExample = true;
                }
                m_sWaterMarkText = value;
                this.OnPropertyChanged("WaterMarkText");
            }
        }

        public CheckBox AddWaterMarkCheckBox
        {
            get
            {
                return this.PART_IsAddWaterMarkCheckBox;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string m_sWaterMarkExampleImagePath = string.Empty;
        /// <summary>
        /// The setter shows the checkbox only when an example image path is given, so with no
        /// sample image the watermark option is hidden and the hover preview does nothing.
        /// </summary>
        public string WaterMarkExampleImagePath
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.PART_IsAddWaterMarkCheckBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.PART_IsAddWaterMarkCheckBox.Visibility = Visibility.Visible;
                }
                
                m_sWaterMarkExampleImagePath = value;
            }
            get
            {
                return m_sWaterMarkExampleImagePath;
            }
        }

        public AddWaterMarkUserControl()
        {
            this.InitializeComponent();
            // Setting None here unchecks the box and starts the close storyboard, so the control
            // starts collapsed.
            this.AddWaterMarkTypeProperty = AddTextWaterMarkEnum.None;
            this.Loaded += new System.Windows.RoutedEventHandler(this.AddWaterMarkUserControl_Loaded);
            m_IsNeedCalculateWaterMarkExample = true;
        }

        private void AddWaterMarkUserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The combo box's template is applied by the time Loaded fires. FindName returns null
            // if the template has no part with this name, and the handlers are then left
            // unattached.
            editTxtBox = PART_AddTextWaterMarkComboBox.Template.FindName("PART_EditableTextBox", PART_AddTextWaterMarkComboBox) as TextBox;
            if (editTxtBox != null)
            {
                editTxtBox.PreviewKeyDown += WaterMarkText_PreviewKeyDown;
                editTxtBox.KeyUp += WaterMarkText_KeyUp;
                editTxtBox.LostFocus += WaterMarkText_LostFocus;
                editTxtBox.TextWrapping = TextWrapping.NoWrap;
            }
        }

        private void WaterMarkText_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                m_IsCtrlKeyPress = false;
            }
        }

        /// <summary>
        /// Blocks typing beyond the cap. If the box holds 36 characters with no selection, pressing
        /// a letter shows the tip and marks the key handled, so the character is not inserted.
        /// </summary>
        private void WaterMarkText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (editTxtBox == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("WaterMarkText_PreviewKeyDown editTxtBox is null", true);
                return;
            }
            
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                m_IsCtrlKeyPress = true;
            }
            else
            {
                // Back, Delete and the left and right arrows can still shorten the text or move
                // the caret. A selection lets the typed key replace it, and a held Ctrl key lets
                // shortcuts through.
                if (editTxtBox.Text.Length >= m_iMaxTextWaterMarkLength 
                    && editTxtBox.SelectedText.Length == 0
                    && e.Key != Key.Back && e.Key != Key.Right && e.Key != Key.Left 
                    && e.Key != Key.Delete && !m_IsCtrlKeyPress)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox);
                    editTxtBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private void WaterMarkText_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (editTxtBox != null)
            {
                // Copying the text on focus loss goes through the setter, so a changed text marks
                // the preview for re-encoding.
                this.WaterMarkText = editTxtBox.Text;
            }
        }

        /// <summary>
        /// 添加水印的类型
        /// </summary>
        public AddTextWaterMarkEnum AddWaterMarkTypeProperty
        {
            // The type is derived from the checkbox on every read rather than stored, so it always
            // reflects what the user sees.
            get
            {
                if (this.PART_IsAddWaterMarkCheckBox.IsChecked == false)
                {
                    return AddTextWaterMarkEnum.None;
                }
                else
                {
                    return  AddTextWaterMarkEnum.TextWaterMark;
                }
            }

            // Setting IsChecked raises Checked or Unchecked only when the value changes, and those
            // handlers set this property again. The storyboard runs on each set.
            set
            {
                if (value == AddTextWaterMarkEnum.None)
                {
                    this.PART_IsAddWaterMarkCheckBox.IsChecked = false;

                    Storyboard close = this.Resources["Storyboard_Close"] as Storyboard;
                    if (close != null)
                    {
                        this.BeginStoryboard(close);
                    }
                }
                else
                {
                    this.PART_IsAddWaterMarkCheckBox.IsChecked = true;

                    Storyboard open = this.Resources["Storyboard_Open"] as Storyboard;
                    if (open != null)
                    {
                        this.BeginStoryboard(open);
                    }
                }
            }
        }

        private void PART_IsAddWaterMarkCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AddWaterMarkTypeProperty = AddTextWaterMarkEnum.TextWaterMark;
            this.Part_AddWaterTipTextBlock.Visibility = Visibility.Visible;
			// The list is reloaded on every check, so it picks up texts saved by
			// CheckWaterMarkData since the last load.
			this.LoadComboBoxItem();
        }

        private void PART_IsAddWaterMarkCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.AddWaterMarkTypeProperty = AddTextWaterMarkEnum.None;
            this.Part_AddWaterTipTextBlock.Visibility = Visibility.Collapsed;
        }
        
        private void Part_ExampleTextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Nothing is shown without a sample image. An already open popup is left alone so
            // repeated enter events do not re-encode it.
            if (string.IsNullOrEmpty(WaterMarkExampleImagePath))
            {
                return;
            }
            
            if (this.PART_Popup_WaterMarkExample.IsOpen)
            {
                return;
            }

            if (editTxtBox != null)
            {
                // When the preview was made for the text in the box, the existing temp file is
                // shown without encoding again; a new text marks the preview for encoding.
                if (this.WaterMarkText != editTxtBox.Text)
                {
                    WaterMarkText = editTxtBox.Text;
                }
            }

            // The popup opens above the example label, shifted 20 units right, before the image is
            // produced, and is filled in below.
            this.PART_Popup_WaterMarkExample.Placement = PlacementMode.Top;
            this.PART_Popup_WaterMarkExample.PlacementTarget = this.Part_ExampleTextBlock;
            this.PART_Popup_WaterMarkExample.HorizontalOffset = 20.0;
            this.PART_Popup_WaterMarkExample.IsOpen = true;

            // Every encode lands at this single fixed path, so only one preview file exists at a
            // time.
            string sTempResizeImagePath = PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\WaterMark.jpg";
            EncodeSize[] destSize;
            int iThAngle;
            string thumbMD5;
            ErrorCode errCode;
            WaterMarkParam addwaterMarkParam;
            string[] resizeFilePath;
            if (m_IsNeedCalculateWaterMarkExample)
            {
                // A single target size of 328 by 220 asks the encoder for one output file.
                destSize = new EncodeSize[1];
                destSize[0].width = m_CanvasWidth;
                destSize[0].height = m_CanvasHeight;
                thumbMD5 = null;
                errCode = ErrorCode.PGERR_SUCCESS;
                addwaterMarkParam = new WaterMarkParam();
                resizeFilePath = null;
                if (this.AddWaterMarkTypeProperty == AddTextWaterMarkEnum.TextWaterMark)
                {
                    // 文字水印
                    addwaterMarkParam.WatermarkType = WATERMARKTYPE.WORD;
                    addwaterMarkParam.WordOrPicPath = WaterMarkText;
                    // The four angle outputs share one variable and their values are not used.
                    // Output files go to the temp folder, and the first returned path is moved
                    // below.
                    resizeFilePath = ToThumbnailImage.EncodeThumbnailImages(Guid.NewGuid(), WaterMarkExampleImagePath, PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\", destSize, out iThAngle, out iThAngle, out iThAngle, out iThAngle, out errCode, false, addwaterMarkParam, true, ref thumbMD5);
                }
                if (errCode == ErrorCode.PGERR_SUCCESS)
                {

                    // An old preview is deleted before the move because File.Move fails if the
                    // destination already exists. A failed delete is only logged.
                    if (File.Exists(sTempResizeImagePath))
                    {
                        try
                        {
                            File.Delete(sTempResizeImagePath);
                        }
                        catch (Exception)
                        {
                            PhoebeGlobalTrace.WriteMsgLog("Part_ExampleTextBlock_MouseEnter Delete File Error " + sTempResizeImagePath, true);
                        }
                    }
                    
                    try
                    {
                        File.Move(resizeFilePath[0], sTempResizeImagePath);
                        // The flag is cleared only after a successful move, so a failed move or
                        // failed encode makes the next hover try again.
                        m_IsNeedCalculateWaterMarkExample = false;
                    }
                    catch (Exception)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Part_ExampleTextBlock_MouseEnter Move File Error " + sTempResizeImagePath, true);
                    }
                }
            }

            BitmapMetadata imageMetaData = null;
            Size newDrawingImageSize;
            Size BackgroundSize;
            // GetThumbnail loads the preview fitted within the canvas size and reports the drawn
            // size used to centre it.
            BitmapSource thumbImage = PhoebeGlobalImage.GetThumbnail(sTempResizeImagePath, m_CanvasWidth, m_CanvasHeight, out newDrawingImageSize, out BackgroundSize, out imageMetaData);
            if (thumbImage != null)
            {
                PART_WaterMarkExampleImage.Source = thumbImage;
                PART_WaterMarkExampleImage.Width = newDrawingImageSize.Width;
                PART_WaterMarkExampleImage.Height = newDrawingImageSize.Height;

                // Centres the image on the canvas. A 328 by 164 image gives a left of 0 and a top
                // of (220 − 164) / 2 = 28.
                double left = (AddWaterMarkUserControl.m_CanvasWidth - newDrawingImageSize.Width) / 2.0; // canvas.Left
                double top = (AddWaterMarkUserControl.m_CanvasHeight - newDrawingImageSize.Height) / 2.0; // canvas.Top

                // A NaN or infinite size leaves the image with its new source but at its old
                // position.
                if (double.IsInfinity(left) || double.IsNaN(left) || double.IsNaN(top) || double.IsInfinity(top))
                    return;

                // An image larger than the canvas in one dimension is pinned to that edge instead
                // of being given a negative offset.
                if (left < 0.0)
                    left = 0.0;
                
                if (top < 0.0)
                    top = 0.0;
                
                Canvas.SetLeft(PART_WaterMarkExampleImage, left);
                Canvas.SetTop(PART_WaterMarkExampleImage, top);
            }
  
        }

        private void Part_ExampleTextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!this.PART_Popup_WaterMarkExample.IsOpen)
            {
                return;
            }
            
            if (this.PART_Popup_WaterMarkExample.IsOpen)
            {
                this.PART_Popup_WaterMarkExample.IsOpen = false;
            }
        }

        /// <summary>
        /// Fills the combo box in this order: recent texts from AddWaterMarkAssistant, two account
        /// web addresses, the account name before its last '@', and the full account name.
        /// </summary>
        public void LoadComboBoxItem()
        {
            // Without an account name the method returns before clearing, so any existing items
            // stay.
            if (string.IsNullOrEmpty(LoginAccountName))
            {
                return;
            }

            PART_AddTextWaterMarkComboBox.Items.Clear();
            AddWaterMarkAssistant.UniqueInstance.LoadUsedWaterMarkText(LoginAccountName);
            int i;
            
            if (AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count > 0)
            {
                // Recent texts come first, so after selecting index 0 the newest recent text is
                // preselected, or the photo address if there are none.
                for (i = 0; i <= AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count - 1; i++)
                {
                    PART_AddTextWaterMarkComboBox.Items.Add(AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList[i]);
                }
            }
            
            String tmpLoginName = LoginAccountName;
            // For several known mail domains, the domain is stripped to form the name used in the
            // addresses, and two of them add a suffix instead. For the last group only the
            // four-character ".com" or ".net" tail is removed, keeping the '@' and the domain
            // name.
            if (LoginAccountName.EndsWith("@163.com"))
                tmpLoginName = LoginAccountName.Substring(0, LoginAccountName.Length-8);
            else if (LoginAccountName.EndsWith("@vip.163.com"))
                tmpLoginName = LoginAccountName.Substring(0, LoginAccountName.Length-12) + ".vip";
            else if (LoginAccountName.EndsWith("@popo.163.com"))
                tmpLoginName = LoginAccountName.Substring(0, LoginAccountName.Length-13) + ".popo";
            else if (LoginAccountName.EndsWith("@126.com") || LoginAccountName.EndsWith("@yeah.net") || LoginAccountName.EndsWith("@188.com"))
                tmpLoginName = LoginAccountName.Substring(0, LoginAccountName.Length-4);

            String sPhotoUrl = String.Format("http://photo.example/{0}", tmpLoginName);
            PART_AddTextWaterMarkComboBox.Items.Add(sPhotoUrl);

            String sBlogUrl = String.Format("http://blog.example/{0}/album", tmpLoginName);
            PART_AddTextWaterMarkComboBox.Items.Add(sBlogUrl);

            // A name with no '@', or one starting with '@', adds no local-part entry.
            int index = LoginAccountName.LastIndexOf('@');
            if (index > 0)
            {
                String sEmailAccount = LoginAccountName.Substring(0, index);
                PART_AddTextWaterMarkComboBox.Items.Add(sEmailAccount);
            }

            PART_AddTextWaterMarkComboBox.Items.Add(LoginAccountName);
            // The list is filled, so the first item can be selected.
            PART_AddTextWaterMarkComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns false and focuses the box with a tip when the trimmed text is over the cap or
        /// empty. It assumes editTxtBox is not null, which CheckWaterMarkData checks first.
        /// </summary>
        private bool JudegWaterMarkTextLength(string sWaterMarkText)
        {
            sWaterMarkText = sWaterMarkText.Trim();
            int nCC_Length = PhoebeGlobalUtil.GetChineseCharactersToCharLength(sWaterMarkText);
            if (nCC_Length > m_iMaxTextWaterMarkLength)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox);
                editTxtBox.Focus();
                return false;
            }
            else if (sWaterMarkText.Length <= 0)
            {
                // An empty trimmed text from a non-empty box means the input was all spaces, which
                // gets its own message. A truly empty box gets the length message.
                if (editTxtBox.Text.Length > 0)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_NotAllSpaceKey"), editTxtBox);
                    editTxtBox.Focus();
                    return false;
                }
                else
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox);
                    editTxtBox.Focus();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 检查输入的水印内容
        /// </summary>
        public bool CheckWaterMarkData()
        {
            // Before Loaded, or if the template part was not found, validation fails and only a
            // log line is written.
            if (editTxtBox == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("CheckWaterMarkData editTxtBox is null", true);
                return false;
            }
            
            // The trimmed copy is what gets checked, stored and saved, so surrounding spaces never
            // reach the recent list.
            String sWaterMarkText = editTxtBox.Text.Clone() as String;
            sWaterMarkText = sWaterMarkText.Trim();
            if (!JudegWaterMarkTextLength(sWaterMarkText))
            {
                return false;
            }
            
            // Text that KeyWordsManage flags is rejected with a combined message, and nothing is
            // saved.
            if (KeyWordsManage.IsCheckWords(sWaterMarkText))
            {
                editTxtBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkHasKeyWords") + PhoebeGlobalUtil.GetStringByID("SID_Public_HasErrorKeyWords"), editTxtBox);
                return false;
            }
            
            // A new text goes to the front of the recent list. Entries are dropped from the end
            // until fewer than three remain, so the list holds at most three, newest first. For
            // example, [a, b, c] plus d becomes [d, a, b].
            if (!AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Contains(sWaterMarkText))
            {
                this.WaterMarkText = sWaterMarkText;
                while (AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count >= 3)
                {
                    AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.RemoveAt(AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count - 1);
                }
                AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Insert(0, WaterMarkText);
                AddWaterMarkAssistant.UniqueInstance.SaveUsedWaterMarkText(this.LoginAccountName);
            }
            else
            {
                // A text already in the list keeps its position. The list is still saved, and
                // setting the property marks the preview stale if the text differs.
                this.WaterMarkText = sWaterMarkText;
                AddWaterMarkAssistant.UniqueInstance.SaveUsedWaterMarkText(this.LoginAccountName);
            }

            return true;
        }
    }
}
