/*
 * Shows the photo info panel: the base constructor is given its resource dictionary name, the
 * Loaded event sets the loaded mark, and ReturnPhoebe raises the base RemoveControlEvent and then
 * clears that mark.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditPhotoInfoControl : PhotoControlBase, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        ///XAML文件的资源字典
        /// </summary>
        private const string m_xaml = "PhotoEditPhotoInfoControlRes.xaml";

        public PhotoEditPhotoInfoControl():base(m_xaml)
        {
        }

        /// <summary>
        /// 需要自己实现该方法，否则不能用了
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="target"></param>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {

        }

        public override void OnApplyTemplate()
        {
            // Each call of OnApplyTemplate adds one more Loaded handler; every handler sets the
            // same flag.
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        /// <summary>
        /// 窗口被移除时
        /// </summary>
        /// <param name="e"></param>
        public override void OnRemoveControl(RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 更新界面回到软件
        /// </summary>
        private void ReturnPhoebe()
        {
            // The removal event is raised first and the loaded mark is cleared afterwards.
            RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
            m_contentLoaded = false;
        }
    }
}
