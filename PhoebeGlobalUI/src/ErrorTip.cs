using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 错误提示: shows a tip beside the control that holds the wrong input. The tip is the
    /// control's ToolTip while it shows, and closes after a few seconds or when the control
    /// loses focus.
    /// </summary>
    public static class ErrorTip
    {
        private const double m_dShowSeconds = 3.0;

        public static void ShowTip(string sTip, Control target)
        {
            // A control that is not on screen has no place to show a tip.
            if (target == null || !target.IsVisible)
            {
                return;
            }

            ToolTip oldTip = target.ToolTip as ToolTip;
            if (oldTip != null)
            {
                oldTip.IsOpen = false;
            }

            ToolTip tip = new ToolTip();
            tip.Content = sTip;
            tip.PlacementTarget = target;
            tip.Placement = PlacementMode.Right;
            target.ToolTip = tip;
            tip.IsOpen = true;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(m_dShowSeconds);
            RoutedEventHandler lostFocus = null;
            EventHandler close = delegate(object sender, EventArgs e)
            {
                timer.Stop();
                target.LostFocus -= lostFocus;
                tip.IsOpen = false;
                if (target.ToolTip == tip)
                {
                    target.ToolTip = null;
                }
            };
            lostFocus = delegate(object sender, RoutedEventArgs e) { close(sender, e); };
            timer.Tick += close;
            target.LostFocus += lostFocus;
            timer.Start();
        }
    }
}
