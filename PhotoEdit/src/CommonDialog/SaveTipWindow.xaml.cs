/*
 * Asks whether to save over the original photo: each button sets IsOKButtonProperty before
 * HideWindowAnimation closes the window, and NoRemind lets the caller stop showing the prompt.
 */
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit.CommonDialog
{
    /// <summary>
    /// 保存前的提示：保存将覆盖原照片；可勾选“不再提醒”
    /// </summary>
    public partial class SaveTipWindow : AnimationWindow
    {
        public SaveTipWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 是否勾选了“不再提醒”
        /// </summary>
        public bool NoRemind
        {
            // Comparing with true turns an unset or indeterminate check state into false.
            get { return NoRemindCheckBox.IsChecked == true; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }
}
