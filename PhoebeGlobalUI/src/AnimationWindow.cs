using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 带淡入淡出动画的窗口基类
    /// Base of the program's windows: fades in on ShowWindowAnimation, fades out on
    /// HideWindowAnimation and then closes through WindowLeftAnimation_Completed.
    /// </summary>
    public class AnimationWindow : Window
    {
        private const double m_dAnimationSeconds = 0.2;
        private bool m_bIsOKButton = false;

        /// <summary>
        /// 是否由确定按钮关闭; the dialog result given when the window has faded out.
        /// </summary>
        public bool IsOKButtonProperty
        {
            get { return m_bIsOKButton; }
            set { m_bIsOKButton = value; }
        }

        /// <summary>
        /// 淡入 (called before Show or ShowDialog)
        /// </summary>
        public void ShowWindowAnimation()
        {
            DoubleAnimation fadeIn = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(m_dAnimationSeconds));
            this.BeginAnimation(Window.OpacityProperty, fadeIn);
        }

        /// <summary>
        /// 淡出, then WindowLeftAnimation_Completed
        /// </summary>
        public void HideWindowAnimation()
        {
            DoubleAnimation fadeOut = new DoubleAnimation(0.0, TimeSpan.FromSeconds(m_dAnimationSeconds));
            fadeOut.Completed += new EventHandler(this.WindowLeftAnimation_Completed);
            this.BeginAnimation(Window.OpacityProperty, fadeOut);
        }

        /// <summary>
        /// 淡出完成: a dialog gets IsOKButtonProperty as its result, which closes it; a window
        /// shown without ShowDialog cannot take a result and is just closed.
        /// </summary>
        protected virtual void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = m_bIsOKButton;
            }
            catch (InvalidOperationException)
            {
                this.Close();
            }
        }
    }
}
