using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 保存失败提示: names the drive that the picture could not be written to.
    /// </summary>
    public partial class SaveFailedWindow : AnimationWindow
    {
        public SaveFailedWindow(string sDriveLetter)
        {
            InitializeComponent();
            PART_TipTextBlock.Text = string.Format(PhoebeGlobalUtil.GetStringByID("SID_SaveFailedWin_Tip"), sDriveLetter);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }
    }
}
