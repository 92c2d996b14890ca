using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 消息框图标类型
    /// </summary>
    public enum MsgBoxWindowType
    {
        Alert
    }

    /// <summary>
    /// 消息框中获得焦点的按钮 (buttons are numbered from the left)
    /// </summary>
    public enum MsgBoxWindowFocusBtnIndex
    {
        BtnIndex_1,
        BtnIndex_2,
        BtnIndex_3
    }

    /// <summary>
    /// 消息框: a title, a message, a detail line, up to three buttons and a foot note. An empty
    /// text hides its part. Any button closes the box.
    /// </summary>
    public partial class MsgBoxWindow : AnimationWindow
    {
        public MsgBoxWindow(string sTitle, string sMessage, string sDetail, string sBtn1Text, string sBtn2Text, string sBtn3Text, string sFootText)
        {
            InitializeComponent();
            this.Title = sTitle;
            SetText(PART_MsgTextBlock, sMessage);
            SetText(PART_DetailTextBlock, sDetail);
            SetText(PART_FootTextBlock, sFootText);
            SetButton(PART_Btn1, sBtn1Text);
            SetButton(PART_Btn2, sBtn2Text);
            SetButton(PART_Btn3, sBtn3Text);
        }

        private static void SetText(TextBlock textBlock, string sText)
        {
            textBlock.Text = sText;
            textBlock.Visibility = string.IsNullOrEmpty(sText) ? Visibility.Collapsed : Visibility.Visible;
        }

        private static void SetButton(Button button, string sText)
        {
            button.Content = sText;
            button.Visibility = string.IsNullOrEmpty(sText) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetMsgBoxIcon(MsgBoxWindowType type)
        {
            // Alert is the only kind; it shows the system's warning icon.
            PART_MsgBoxIcon.Source = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            PART_MsgBoxIcon.Visibility = Visibility.Visible;
        }

        public void SetFocusBtn(MsgBoxWindowFocusBtnIndex index)
        {
            Button button = PART_Btn1;
            if (index == MsgBoxWindowFocusBtnIndex.BtnIndex_2)
            {
                button = PART_Btn2;
            }
            else if (index == MsgBoxWindowFocusBtnIndex.BtnIndex_3)
            {
                button = PART_Btn3;
            }
            button.IsDefault = true;
            FocusManager.SetFocusedElement(this, button);
        }

        /// <summary>
        /// 显示消息框; bModal shows it as a dialog and returns when it is closed.
        /// </summary>
        public void ShowMsgBox(bool bModal)
        {
            ShowWindowAnimation();
            if (bModal)
            {
                ShowDialog();
            }
            else
            {
                Show();
            }
        }

        private void MsgBoxButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }
    }
}
