/*
 * A tip window whose close button starts the base window's hide animation; once that animation
 * completes, the override below turns the tip check box into the result and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// FirstTooltipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstTooltipWindow : AnimationWindow
    {
        public FirstTooltipWindow()
        {
            InitializeComponent();
          
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.HideWindowAnimation();

        }
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // Only an explicitly checked box gives DialogResult false; an unchecked or
            // indeterminate (null) box falls to the else branch and gives true.
            if (PART_TipNextCheckBox.IsChecked == true && PART_TipNextCheckBox.IsChecked.HasValue)
            {
                this.DialogResult = false;
            }
            else
            {
                this.DialogResult = true;
            }

            this.Close();
        }
    }
}
