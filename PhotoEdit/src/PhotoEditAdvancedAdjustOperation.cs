/*
 * Drives a panel of four sliders for brightness, contrast, saturation and sharpening, and reports
 * each change as an AdvanceAdjustEffectEvent routed event that carries an AdvancedData snapshot.
 * Releasing the mouse on any slider sends an AdvancedAdjust preview and sets
 * IsAdvanceAdjustChanged. Apply, Reset and Cancel each send their own kind and zero the sliders,
 * but in different orders, which changes the values the event carries. The XAML is loaded once per
 * attachment: InitializeComponent returns early while m_contentLoaded is set, and OnRemoveControl
 * clears the flag so the next attachment loads it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhotoEdit.Wrapper;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Snapshot sent with each adjust event. Brightness is a fraction of the slider's maximum; the
    /// other three are raw slider values truncated to int.
    /// </summary>
    public class AdvancedData
    {
        public double Brightness;
        public int Saturation;
        public int Contrast;
        public int Sharpen;
        public AdvanceAdjustEnum AdvanceAdjustEnum;

        public AdvancedData(double brightness, int saturation, int contrast, int sharpen, AdvanceAdjustEnum advanceAdjuce)
        {
            Brightness = brightness;
            Saturation = saturation;
            Contrast = contrast;
            Sharpen = sharpen;
            AdvanceAdjustEnum = advanceAdjuce;
        }
    }
    /// <summary>
    /// 调整亮度、对比度、饱和度、清晰度操作
    /// </summary>
    public class PhotoEditAdvancedAdjustOperation : PhotoControlBase
    {
        const string m_ResXaml = "PhotoEditAdvancedAdjustRes.xaml";
        private ButtonItem m_ApplyBtn;
        private ButtonItem m_CancelBtn;
        private TextBlock m_ResetBlock;

        private Slider m_BrightnessSlider;
        private Slider m_ContrastSlider;
        private Slider m_SaturationSlider;
        private Slider m_SharpenSlider;

        /// <summary>
        /// Becomes true after any slider release and false after Apply, Reset or Cancel, so callers
        /// can tell whether an unapplied preview is pending.
        /// </summary>
        public bool IsAdvanceAdjustChanged = false;

        public PhotoEditAdvancedAdjustOperation()
            :
            base(m_ResXaml)
        {
        }

        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                //Make Sure the xaml only Load to Memory One Time
                return;
            }
            m_contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PhotoEdit;component/resource/PhotoEditAdvancedAdjustRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Looks up named parts in the loaded XAML. Handlers are attached per group only when every
        /// part of that group is found, so if any one slider is missing, none of the four gets a
        /// handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            m_ApplyBtn = FindName("ApplyBtn") as ButtonItem;
            m_CancelBtn = FindName("CancelBtn") as ButtonItem;
            m_BrightnessSlider = FindName("BrightnessSlider") as Slider;
            m_ContrastSlider = FindName("ContrastSlider") as Slider;
            m_SaturationSlider = FindName("SaturationSlider") as Slider;
            m_SharpenSlider = FindName("SharpenSlider") as Slider;
            m_ResetBlock = FindName("ResetBlock") as TextBlock;


            if (null != m_ApplyBtn && null != m_CancelBtn)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            if (null != m_ResetBlock)
            {
                m_ResetBlock.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(m_ResetBlock_PreviewMouseLeftButtonDown);
            }

            if (null != m_BrightnessSlider && null != m_ContrastSlider && null != m_SaturationSlider && null != m_SharpenSlider)
            {
                m_BrightnessSlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(m_BrightnessSlider_PreviewMouseLeftButtonUp);
                m_ContrastSlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(m_ContrastSlider_PreviewMouseLeftButtonUp);
                m_SaturationSlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(m_SaturationSlider_PreviewMouseLeftButtonUp);
                m_SharpenSlider.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(m_SharpenSlider_PreviewMouseLeftButtonUp);
            }
        }

        /// <summary>
        /// All four slider handlers react on mouse-up, so one preview event is raised when the
        /// mouse is released, not one for each intermediate value while dragging.
        /// </summary>
        void m_BrightnessSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsAdvanceAdjustChanged = true;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.AdvancedAdjust);
        }

        void m_SharpenSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsAdvanceAdjustChanged = true;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.AdvancedAdjust);
        }

        void m_SaturationSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsAdvanceAdjustChanged = true;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.AdvancedAdjust);
        }

        void m_ContrastSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsAdvanceAdjustChanged = true;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.AdvancedAdjust);
        }

        private void RaiseAdvancedAdjustEvent(AdvanceAdjustEnum advanceAdjust)
        {
            // Brightness is normalised: a slider at 50 with Maximum 100 gives 0.5. The int casts
            // truncate, so 12.9 becomes 12.
            AdvancedData advancedAdjust = new AdvancedData(m_BrightnessSlider.Value / m_BrightnessSlider.Maximum, (int)m_SaturationSlider.Value, (int)m_ContrastSlider.Value, (int)m_SharpenSlider.Value, advanceAdjust);
            DoRaiseAdvancedAdjustEvent(advancedAdjust);
        }

        private void DoRaiseAdvancedAdjustEvent(AdvancedData data)
        {
            AdvanceAdjustEffectEventArgs settingEffectArgs = new AdvanceAdjustEffectEventArgs(PhotoEvents.AdvanceAdjustEffectEvent, data);
            RaiseEvent(settingEffectArgs);
        }

        /// <summary>
        /// Raises Reset before zeroing, so the event carries the values being discarded.
        /// </summary>
        void m_ResetBlock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsAdvanceAdjustChanged = false;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.Reset);
            ResetControls();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        //处理按键单击事件
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Raising the event before ResetControls means Apply carries the values the user
            // chose; the reset afterwards prepares the panel for the next adjustment.
            IsAdvanceAdjustChanged = false;
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.Apply);
            ResetControls();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            IsAdvanceAdjustChanged = false;
            CancelAdvanceAdjustOperation();
        }

        /// <summary>
        /// Zeroes the sliders first, so the Cancel event carries zero for every value (brightness 0
        /// / Maximum = 0). Apply and Reset, by contrast, report the values from before the reset.
        /// </summary>
        public void CancelAdvanceAdjustOperation()
        {
            ResetControls();
            RaiseAdvancedAdjustEvent(AdvanceAdjustEnum.Cancel);
        }

        /// <summary>
        /// Setting Value here raises no adjust event, because only the mouse-up and button handlers
        /// raise one.
        /// </summary>
        private void ResetControls()
        {
            m_BrightnessSlider.Value = 0;
            m_SaturationSlider.Value = 0;
            m_ContrastSlider.Value = 0;
            m_SharpenSlider.Value = 0;
        }

        /// <summary>
        /// Clearing the flag lets InitializeComponent load the XAML again when the control is
        /// reattached.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }

        /// <summary>
        /// Zeroes the sliders without raising any event.
        /// </summary>
        internal void InitAdvancedAdjust()
        {
            ResetControls();
        }

    }
}
