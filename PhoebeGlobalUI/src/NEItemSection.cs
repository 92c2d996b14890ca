/*
 * An Expander that raises one ExpandedChanged event for both expanding and collapsing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 可展开的功能区; ExpandedChanged is raised after every expand and collapse.
    /// </summary>
    public class NEItemSection : Expander
    {
        public event RoutedEventHandler ExpandedChanged;

        protected override void OnExpanded()
        {
            // Handlers run after the base Expander handling, with IsExpanded already holding the
            // new state.
            base.OnExpanded();
            OnExpandedChanged();
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            OnExpandedChanged();
        }

        private void OnExpandedChanged()
        {
            if (ExpandedChanged != null)
            {
                // Raised as a plain CLR event with this section as sender; the args name no routed
                // event, so nothing routes through the tree.
                ExpandedChanged(this, new RoutedEventArgs());
            }
        }
    }
}
