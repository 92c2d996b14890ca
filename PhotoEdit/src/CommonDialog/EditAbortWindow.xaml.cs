/*
 * Asks the user what to do with unsaved edits to a named file, offering save, discard or cancel.
 * The filename comes from the constructor and is placed between two localized strings when the
 * window loads. Each button records the choice in NeedSaveFile and IsOKButtonProperty, then plays
 * the hide animation.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit.CommonDialog
{
    /// <summary>
    /// EditAbortWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditAbortWindow : AnimationWindow
    {
        /// <summary>
        /// Read by the caller after the window hides. It is true only after the save button.
        /// </summary>
        private bool m_bSave;
        public bool NeedSaveFile
        {
            get { return m_bSave; }
            set { m_bSave = value; }
        }
        private string m_sFilename;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditAbortWindow(string filename)
        {
            InitializeComponent();
            m_sFilename = filename;
        }

        /// <summary>
        /// 窗口加载完成后触发的事件
        /// </summary>
        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The filename sits between the head and tail resource strings, so it must be set in
            // the constructor before Loaded fires.
            string strTip = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_EditAbortWin_TipTextHead")
                + m_sFilename + PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_EditAbortWin_TipTextTail");
            TipTextBlock.Text = strTip;
        }

        /// <summary>
        /// 保存按钮点击事件
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            NeedSaveFile = true;
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        /// <summary>
        /// 不保存按钮点击事件
        /// </summary>
        private void NotSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Discarding still counts as an OK answer: IsOKButtonProperty is true while
            // NeedSaveFile is false.
            NeedSaveFile = false;
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is the only choice that leaves IsOKButtonProperty false, which lets the
            // caller tell it apart from discarding.
            NeedSaveFile = false;
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }
}
