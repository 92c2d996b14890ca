/*
 * Turns clicks on four buttons from this control's XAML resource into one routed rotate event
 * carrying clockwise, anticlockwise, vertical mirror or horizontal mirror. OnApplyTemplate looks
 * up the buttons by name and wires their clicks. Each click handler passes its RotateEnum value to
 * RaiseRotateEvent. m_contentLoaded makes InitializeComponent load the resource once, and
 * OnRemoveControl clears it so that a later call loads it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteRotateOp : PhotoControlBase
    {
        private const string                m_ResXaml = "PhotoEditConcreteRotateOpRes.xaml";

        #region 成员变量

        private ButtonItem                  m_ClockWiseBtn;
        private ButtonItem                  m_AntiClockWiseBtn;
        private ButtonItem                  m_VerMirrorBtn;
        private ButtonItem                  m_HorMirrorBtn;
       
        #endregion//成员变量
        #region 公共方法
        public PhotoEditConcreteRotateOp() : base(m_ResXaml)
        {

        }
        /// <summary>
        /// Loads the XAML resource into this control at most once while m_contentLoaded is set.
        /// After OnRemoveControl clears the flag, the next call loads it again.
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            System.Uri resourceLocater = new
            System.Uri("/PhotoEdit;component/resource/PhotoEditConcreteRotateOpRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);

        } 
           

        public override void OnApplyTemplate()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            m_ClockWiseBtn = FindName("ClockWiseButton") as ButtonItem;
            m_AntiClockWiseBtn = FindName("AntiClockWiseButton") as ButtonItem;
            m_VerMirrorBtn = FindName("VerMirrorButton") as ButtonItem;
            m_HorMirrorBtn = FindName("HorMirrorButton") as ButtonItem;
            // Handlers are attached only when all four buttons are found; if any one is missing,
            // none of the buttons raises an event.
            if (null != m_ClockWiseBtn && null != m_AntiClockWiseBtn && null != m_VerMirrorBtn && null != m_HorMirrorBtn)
            {
                m_ClockWiseBtn.Click += new RoutedEventHandler(m_ClockWiseBtn_Click);
                m_AntiClockWiseBtn.Click += new RoutedEventHandler(m_AntiClockWiseBtn_Click);
                m_VerMirrorBtn.Click += new RoutedEventHandler(m_VerMirrorBtn_Click);
                m_HorMirrorBtn.Click += new RoutedEventHandler(m_HorMirrorBtn_Click);
            }
        }
        void m_HorMirrorBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateEnum rotateEnum = RotateEnum.HorMirror;
            RaiseRotateEvent(rotateEnum);
        }

        void m_VerMirrorBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateEnum rotateEnum = RotateEnum.VerMirror;
            RaiseRotateEvent(rotateEnum);
        }

        void m_AntiClockWiseBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateEnum rotateEnum = RotateEnum.AntiClockWiseRotate;
            RaiseRotateEvent(rotateEnum);
        }

        void m_ClockWiseBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateEnum rotateEnum = RotateEnum.ClockWiseRotate;
            RaiseRotateEvent(rotateEnum);
        }
        private void RaiseRotateEvent(RotateEnum rotate)
        {
            // The event is raised from this control, so handlers registered for
            // PhotoEvents.RotateEffectEvent receive the chosen RotateEnum value.
            RotateEffectEventArgs rotateEffectEventArgs = new RotateEffectEventArgs(PhotoEvents.RotateEffectEvent, rotate);
            this.RaiseEvent(rotateEffectEventArgs);
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }
        #endregion// 公共方法
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
