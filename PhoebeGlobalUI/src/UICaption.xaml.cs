/*
 * Code-behind for a caption bar whose minimize, maximize/restore and close buttons act on
 * Application.Current.MainWindow rather than on whatever window hosts the control. Closing is
 * handed to whatever handler the owner assigns to m_CloseButtonDelegate. OnWindowStateChanged
 * keeps the maximize toggle in step with the main window's state once it is attached to a
 * state-change event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// UICaption.xaml 的交互逻辑
    /// </summary>
    public partial class UICaption : UserControl
    {
        /// <summary>
        /// Invoked on a close click; if it is left null, the close button does nothing.
        /// </summary>
        public GlobalDelegateWithNoArgs m_CloseButtonDelegate;
        public UICaption()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only Maximized and Normal update the toggle; a Minimized state leaves its checked state
        /// unchanged.
        /// </summary>
        public void OnWindowStateChanged(object sender, EventArgs e)
        {
            Window win = Application.Current.MainWindow;

            if (win.WindowState == WindowState.Maximized)
            {
                PART_MaxNormalButton.IsChecked = true;
            }
            else if (win.WindowState == WindowState.Normal)
            {
                PART_MaxNormalButton.IsChecked = false;
            }
        }
        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_CloseButtonDelegate != null)
            {
                m_CloseButtonDelegate();
            }
        }

        private void PART_MaxNormalButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Maximized, including Minimized, switches the main window to
            // Maximized.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
            else
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
        }

        private void PART_MinButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

    }
}
