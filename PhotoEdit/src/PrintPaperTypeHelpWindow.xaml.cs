/*
 * A help window that only shows its XAML content; its close button starts the base window's hide
 * animation instead of closing the window directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PrintPaperTypeHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPaperTypeHelpWindow : AnimationWindow
    {
        public PrintPaperTypeHelpWindow()
        {
            InitializeComponent();
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.HideWindowAnimation();
        }
    }
}
