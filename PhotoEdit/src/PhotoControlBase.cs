/*
 * Base for photo-edit user controls whose XAML is a named resource under the component's resource
 * folder. The constructor records the file name and loads it into the control once, guarded by
 * m_contentLoaded. Subclasses raise routed events with themselves as source through
 * RaiseEventImpl.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 照片编辑各控件的基类：构造时把 resource 目录下的资源 XAML 载入到控件本身
    /// </summary>
    public class PhotoControlBase : UserControl
    {
        /// <summary>
        /// 控件移除事件（冒泡），由 RaiseEventImpl 引发，宿主收到后移除控件并调用其 OnRemoveControl
        /// </summary>
        public static readonly RoutedEvent RemoveControlEvent = EventManager.RegisterRoutedEvent(
            "RemoveControl", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PhotoControlBase));

        /// <summary>
        /// 资源 XAML 是否已载入
        /// </summary>
        protected bool m_contentLoaded;

        /// <summary>
        /// 资源 XAML 文件名
        /// </summary>
        private string m_sResXamlName;

        /// <summary>
        /// InitializeComponent is virtual and is called here, so a subclass override runs before
        /// the subclass constructor body has run.
        /// </summary>
        public PhotoControlBase(string resXamlName)
        {
            m_sResXamlName = resXamlName;
            InitializeComponent();
        }

        /// <summary>
        /// 载入 /PhotoEdit;component/resource/ 下的资源文件，只载入一次
        /// </summary>
        public virtual void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            Uri resourceLocater = new Uri("/PhotoEdit;component/resource/" + m_sResXamlName, UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        public void Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// 控件被移除时
        /// </summary>
        public virtual void OnRemoveControl(RoutedEventArgs e)
        {
        }

        protected void RaiseEventImpl(RoutedEvent routedEvent)
        {
            RaiseEvent(new RoutedEventArgs(routedEvent, this));
        }
    }
}
