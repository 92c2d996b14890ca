using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 一级标题按钮: a header with an expanded state and an optional linked shadow copy.
    /// </summary>
    public class FirstLevelHeaderButton : ContentControl
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(FirstLevelHeaderButton), new PropertyMetadata(false));

        private FirstLevelHeaderButton m_ShadowHeader = null;

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// 影子标题 (the linked copy that ShadowCopy makes)
        /// </summary>
        public FirstLevelHeaderButton ShadowHeader
        {
            get { return m_ShadowHeader; }
            set { m_ShadowHeader = value; }
        }

        /// <summary>
        /// Subclasses create their shadow here; the base header has none.
        /// </summary>
        public virtual void ShadowCopy()
        {
        }
    }
}
