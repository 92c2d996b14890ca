/*
 * Lets the user pick a new photo size, in pixels or as a percent of an original size, and reports
 * it through a routed size event tagged Apply or Cancel. InitSizeData or UpdateSizeToSizeOp set
 * the original size. The width, height and percent boxes, the slider and the lock toggle then edit
 * the working size m_ModifyPhotoSize and m_CurrentPersent, which UpdateDataToUI writes back to the
 * controls. Keys are filtered to digits within MaxSize, and while the lock is on, a change in one
 * box rescales the others by the original aspect ratio. Apply validates the boxes first; Cancel
 * restores the original.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Com.Zenvalor.Phoebe.FileManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Carries the size to report and whether it is an Apply or a Cancel; RaiseSizeAdjustEvent
    /// fills it from m_ModifyPhotoSize.
    /// </summary>
    public class SizeAdjustData
    {
        public Size adjustSize;
        public SizeAdjustEnum sizeAdjustEnum;
        public SizeAdjustData(Size newSize,SizeAdjustEnum sizeEnum)
        {
            this.adjustSize = newSize;
            this.sizeAdjustEnum = sizeEnum;
        }
    }
    
    public class PhotoEditConcreteSizeOp : PhotoControlBase
    {
        #region 常量
        /// <summary>
        /// Bounds for the percent, enforced by CalculatePersentSize and, at the top, by the slider
        /// maximum set in OnApplyTemplate.
        /// </summary>
        const int MaxPersent    = 200;
        const int MinPersent    = 1;
        private const string    m_ResXaml = "PhotoEditConcreteSizeOpRes.xaml";

        /// <summary>
        /// Pixel bounds for the width and height boxes. The key filter refuses input that would go
        /// above MaxSize, and ValidateData checks both bounds before Apply.
        /// </summary>
        const int MaxSize       = 5000;
        const int MinSize       = 1;
        #endregion
        #region 成员变量

        /// <summary>
        /// The base for every percent and aspect-ratio calculation; it is set by InitSizeData,
        /// UpdateSizeToSizeOp or the OrginPhotoSize property.
        /// </summary>
        private Size            m_OrignPhotoSize;       // 原始图像大小
        private Size            m_ModifyPhotoSize;      // 修改值
        /// <summary>
        /// Kept in step with m_ModifyPhotoSize by the locked handlers, the slider and
        /// UpdatePersent; 100 means the original size.
        /// </summary>
        private int             m_CurrentPersent = 100; // 当前修改百分比

        private ButtonItem      m_ApplyBtn;
        private ButtonItem      m_CancelBtn;
        private Slider          m_SizeSlider;           // 尺寸大小滑块

        private TextBox         m_SizePercentTxtBox;
        private TextBox         m_WidthTxtBox;
        private TextBox         m_HeightTxtBox;
        private NEToggleButton  m_lockToggleButton;
        #endregion//成员变量

        #region 公共方法
        public Size OrginPhotoSize
        {
            get { return m_OrignPhotoSize; }
            set { m_OrignPhotoSize = value; }
        }


        public PhotoEditConcreteSizeOp() : base(m_ResXaml)
        {

        }
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            System.Uri resourceLocater = new
            System.Uri("/PhotoEdit;component/resource/PhotoEditConcreteSizeOpRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);

        }
        /// <summary>
        /// Each control is wired only if it is found by name. UpdateDataToUI at the end fills the
        /// boxes and slider from the working size, so InitSizeData has to run before the template
        /// is applied for the first display to show that size.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            m_ApplyBtn      = FindName("PART_ApplyBtn") as ButtonItem;
            m_CancelBtn     = FindName("PART_CancelBtn") as ButtonItem;
            m_SizeSlider    = FindName("PART_SizeSlider") as Slider;
            m_SizePercentTxtBox = FindName("PART_SizePercentTxtBox") as TextBox;
            m_WidthTxtBox       = FindName("PART_WidthTxtBox")       as TextBox;
            m_HeightTxtBox      = FindName("PART_HeightTxtBox")      as TextBox;
            m_lockToggleButton  = FindName("PART_LockButton")        as NEToggleButton;
            ButtonItem showSliderButton = FindName("PART_ShwoSlideButton")      as ButtonItem;

            if (null != m_ApplyBtn && null != m_CancelBtn)
            {
                m_ApplyBtn.Click    += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click   += new RoutedEventHandler(CancelBtn_Click);
            }
            if (null != m_SizePercentTxtBox)
            {
                m_SizePercentTxtBox.TextChanged += new TextChangedEventHandler(SizePercentText_TextChanged);
                m_SizePercentTxtBox.PreviewTextInput += new TextCompositionEventHandler(CheckTxtBox_PreviewTextInput);
            }
            if (null != m_WidthTxtBox)
            {
                m_WidthTxtBox.TextChanged += new TextChangedEventHandler(WidthTxtBox_TextChanged);
                m_WidthTxtBox.PreviewTextInput += new TextCompositionEventHandler(CheckTxtBox_PreviewTextInput);
            }
            if (null != m_HeightTxtBox)
            {
                m_HeightTxtBox.TextChanged += new TextChangedEventHandler(HeightTxtBox_TextChanged);
                m_HeightTxtBox.PreviewTextInput += new TextCompositionEventHandler(CheckTxtBox_PreviewTextInput);
            }
            if(null != showSliderButton)
            {
                showSliderButton.Click += new RoutedEventHandler(ShowSliderButton_Click);
            }
            if (null != m_SizeSlider)
            {
                m_SizeSlider.Maximum = MaxPersent;
                m_SizeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SizeSlider_ValueChanged);
                m_SizeSlider.LostFocus    += new RoutedEventHandler(m_SizeSlider_LostFocus);
            }
            if (null != m_lockToggleButton)
            {
                m_lockToggleButton.Checked += new RoutedEventHandler(LockToggleButton_Checked);
            }
            UpdateDataToUI();
        }
        
        /// <summary>
        /// Runs only on checking. Turning the lock on recomputes height and percent from the
        /// current width, first replacing an empty or zero width with 1 so there is a value to
        /// scale from. There is no handler for unchecking.
        /// </summary>
        void LockToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (true == m_lockToggleButton.IsChecked)
            {
                if (0 == m_WidthTxtBox.Text.Length || "0" == m_WidthTxtBox.Text)
                {
                    m_WidthTxtBox.Text = "1";
                }
                DoWidthTextChangedByLocked();
            }
        }

        /// <summary>
        /// The slider is shown by ShowSliderButton_Click and hidden again as soon as it loses
        /// focus.
        /// </summary>
        void m_SizeSlider_LostFocus(object sender, RoutedEventArgs e)
        {
            m_SizeSlider.Visibility = System.Windows.Visibility.Collapsed;
        }
        #region 控制文本框输入的事件
        
        /// <summary>
        /// Filters each key for the three boxes. A fifth character is refused unless text is
        /// selected, input that does not parse as an integer is refused, and a digit that would
        /// push the value over MaxSize is refused. For example, with 600 in the box and the caret
        /// at the end, typing 0 gives 6000, which is over 5000, so the key is dropped and the width
        /// or height tip appears.
        /// </summary>
        private void CheckTxtBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (null == txtBox)
            {
                return;
            }
            // With a selection, the typed text replaces it, so the length check is skipped; for
            // example, 1234 with 34 selected and 9 typed becomes 129.
            if (txtBox.Text.Length + 1 > 4 && txtBox.SelectionLength == 0)
            {
                e.Handled = true;
                return;
            }
            int iTemp;
            if (int.TryParse(e.Text, out iTemp))
            {
                string sTempText;
                if (txtBox.SelectionLength > 0)
                {
                    // Only the selection is replaced, as the box will show it.
                    sTempText = txtBox.Text.Remove(txtBox.SelectionStart, txtBox.SelectionLength).Insert(txtBox.SelectionStart, e.Text);
                }
                else
                {
                    sTempText = txtBox.Text.Insert(txtBox.CaretIndex, e.Text);
                }
                // Pasted text that is no number is left to the TextChanged handlers.
                int iValue;
                if (int.TryParse(sTempText, out iValue) && iValue > MaxSize)
                {
                    // The percent box gets no tip here, but its key is still refused; percents
                    // above MaxPersent that pass this filter are clamped later.
                    if (txtBox.Name == "PART_WidthTxtBox")
                    {
                        ShowWidthMaxTip();
                    }
                    else if (txtBox.Name == "PART_HeightTxtBox")
                    {
                        ShowHeightMaxTip();
                    }
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }
   
        /// <summary>
        /// Reacts only while the box has focus, so text that the other handlers write into it does
        /// not start another round of recalculation.
        /// </summary>
        private void HeightTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_HeightTxtBox.IsFocused)
            {
                return;
            }
            if (0 == m_HeightTxtBox.Text.Length)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_HeightTextEmpty"), m_HeightTxtBox);
                return;
            }
            if (true == m_lockToggleButton.IsChecked)
            {
                DoHeightTextChangedByLocked();
            }
        }
        /// <summary>
        /// Scales width and percent from the typed height by the original aspect ratio. For
        /// example, an 800x600 original with height 300 gives 300*100/600 = 50 percent and a width
        /// of 300*800/600 = 400.
        /// </summary>
        private void DoHeightTextChangedByLocked()
        {
            // Pasted text that is no number reads as 0 and gets the minimum tip.
            int iHeight;
            int.TryParse(m_HeightTxtBox.Text, out iHeight);
            if (m_ModifyPhotoSize.Height == iHeight)
            {
                return;
            }
            // Values above MaxSize return without a tip; the key filter or ValidateData reports
            // them.
            if (iHeight > MaxSize)
            {
                return;
            }
            if (iHeight < MinSize)
            {
                ShowHeightMinTip();
                return;
            }
            // Only the percent is clamped to 1–200, while the width is derived from the height
            // directly. For example, 800x600 with height 3000 shows 200 percent with a width of
            // 4000.
            int iNewPersent = (int)(iHeight * 100 / m_OrignPhotoSize.Height);
            CalculatePersentSize(iNewPersent);
            int iWidth = (int)(iHeight * m_OrignPhotoSize.Width / m_OrignPhotoSize.Height);
            string sText = string.Format("{0}", iWidth);
            m_WidthTxtBox.Text = sText;
            string sTemp = string.Format("{0}", m_CurrentPersent);
            m_SizePercentTxtBox.Text = sTemp;
            m_ModifyPhotoSize.Width = iWidth;
            m_ModifyPhotoSize.Height = iHeight;
        }
        private void WidthTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_WidthTxtBox.IsFocused)
            {
                return;
            }
            if (0 == m_WidthTxtBox.Text.Length)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_WidthTextEmpty"), m_WidthTxtBox);
                return;
            }
            if (true == m_lockToggleButton.IsChecked)
            {
                DoWidthTextChangedByLocked();
            }
        }
        /// <summary>
        /// Mirrors DoHeightTextChangedByLocked with width as the input: an 800x600 original with
        /// width 400 gives 50 percent and a height of 300.
        /// </summary>
        private void DoWidthTextChangedByLocked()
        {
            int iWidth;
            int.TryParse(m_WidthTxtBox.Text, out iWidth);
            if (iWidth == m_ModifyPhotoSize.Width)
            {
                return;
            }
            if (iWidth > MaxSize)
            {
                return;
            }
            if (iWidth < MinSize)
            {
                ShowWidthMinTip();
                return;
            }
            int iNewPersent = (int)(iWidth * 100 / m_OrignPhotoSize.Width);
            CalculatePersentSize(iNewPersent);

            int iHeight = (int)(iWidth * m_OrignPhotoSize.Height / m_OrignPhotoSize.Width);
            string sText = string.Format("{0}", iHeight);
            m_HeightTxtBox.Text = sText;

            string sTemp = string.Format("{0}", m_CurrentPersent);
            m_SizePercentTxtBox.Text = sTemp;
            m_ModifyPhotoSize.Width = iWidth;
            m_ModifyPhotoSize.Height = iHeight;
        }
        /// <summary>
        /// With the lock off, a percent typed here changes nothing; with it on, the percent is
        /// clamped and both sizes are rescaled from the original.
        /// </summary>
        private void SizePercentText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_SizePercentTxtBox.IsFocused)
            {
                return;
            }
            if (0 == m_SizePercentTxtBox.Text.Length)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_PersentTextEmpty"), m_SizePercentTxtBox);
                return;
            }
            if (true == m_lockToggleButton.IsChecked)
            {
                int iTempPersent;
                if (!int.TryParse(m_SizePercentTxtBox.Text, out iTempPersent) || iTempPersent == m_CurrentPersent)
                {
                    return;
                }
                CalculatePersentSize(iTempPersent);
                string sTemp = string.Format("{0}", m_CurrentPersent);
                // Writes the clamped value back, so 250 becomes 200, and then puts the caret at
                // the end so that typing continues after the value.
                m_SizePercentTxtBox.Text = sTemp;
                m_SizePercentTxtBox.CaretIndex = m_SizePercentTxtBox.Text.Length;
                // For example, an 800x600 original at 50 percent gives 400x300. The width and
                // height boxes are not focused, so writing them does not run their handlers.
                m_ModifyPhotoSize.Width     = m_OrignPhotoSize.Width *  m_CurrentPersent / 100;
                m_ModifyPhotoSize.Height    = m_OrignPhotoSize.Height * m_CurrentPersent / 100;                

                string sHeight = string.Format("{0}", (int)m_ModifyPhotoSize.Height);
                m_HeightTxtBox.Text = sHeight;
                string sWidth = string.Format("{0}", (int)m_ModifyPhotoSize.Width);
                m_WidthTxtBox.Text   = sWidth;


            }
        }
        #endregion//控制文本框输入的事件
        
        /// <summary>
        /// Clamps to MinPersent..MaxPersent and stores the result in m_CurrentPersent instead of
        /// returning it; for example, 0 becomes 1 and 250 becomes 200.
        /// </summary>
        private void CalculatePersentSize(int persent)
        {
            if (persent < MinPersent)
            {
                m_CurrentPersent = MinPersent;
                return;
            }
            if (persent > MaxPersent)
            {
                m_CurrentPersent = MaxPersent;
                return;
            }
            m_CurrentPersent = persent;
        }
        
        /// <summary>
        /// Recomputes the working size from the slider's whole-number percent and refreshes the
        /// boxes. UpdateDataToUI then sets the slider to that same value, so this handler does not
        /// fire again.
        /// </summary>
        private void SizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_CurrentPersent = (int)(m_SizeSlider.Value);
            m_ModifyPhotoSize.Width     = m_OrignPhotoSize.Width   * m_CurrentPersent / 100;
            m_ModifyPhotoSize.Height    = m_OrignPhotoSize.Height  * m_CurrentPersent / 100;
            UpdateDataToUI();
        }
        
        /// <summary>
        /// UpdateDataToUI rewrites the boxes from the working size before the slider shows, so
        /// width or height typed with the lock off and not yet applied is replaced.
        /// </summary>
        private void ShowSliderButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateDataToUI();
            m_SizeSlider.Visibility = Visibility.Visible;
            m_SizeSlider.Focus();
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting the slider to 100 fires SizeSlider_ValueChanged only when it was elsewhere,
            // so the percent is reset here too before the next line copies the original size.
            m_SizeSlider.Value = 100;
            m_CurrentPersent = 100;
            m_ModifyPhotoSize = m_OrignPhotoSize;
            UpdateDataToUI();
            // Checking the lock runs LockToggleButton_Checked if it was off. The width box now
            // shows the working width, so for a whole-number width that handler returns early.
            m_lockToggleButton.IsChecked = true;
            m_SizeSlider.Visibility = System.Windows.Visibility.Collapsed;
            // The Cancel event carries the original size, since the working size was just reset to
            // it.
            RaiseSizeAdjustEvent(SizeAdjustEnum.Cancel);
        }
        
        #region 引发操作事件
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        /// <summary>
        /// 应用尺寸大小变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // ValidateData also copies the typed width and height into m_ModifyPhotoSize, which is
            // the size the Apply event carries.
            if (!ValidateData())
            {
                return;
            }
            RaiseSizeAdjustEvent(SizeAdjustEnum.Apply);
        }
        
        #endregion//引发操作事件

        #endregion// 公共方法
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
        /// <summary>
        /// Sets the original and working sizes without touching the controls; the boxes show them
        /// once OnApplyTemplate or a later UpdatePersent calls UpdateDataToUI.
        /// </summary>
        public void InitSizeData(Size orginSize)
        {
            this.OrginPhotoSize = orginSize;
            m_ModifyPhotoSize = orginSize;
            m_CurrentPersent = 100;
        }
        /// <summary>
        /// Writes the working size, truncated to whole pixels, and the percent into the controls.
        /// Setting the slider value fires SizeSlider_ValueChanged when the value differs, which
        /// recomputes the size from that percent.
        /// </summary>
        private void UpdateDataToUI()
        {
            string sTemp = string.Format("{0}", (int)m_ModifyPhotoSize.Height);
            m_HeightTxtBox.Text = sTemp;

            sTemp = string.Format("{0}", (int)m_ModifyPhotoSize.Width);
            m_WidthTxtBox.Text = sTemp;

            sTemp = string.Format("{0}", m_CurrentPersent);
            m_SizePercentTxtBox.Text = sTemp;

            m_SizeSlider.Value = m_CurrentPersent;
        }
        
        /// <summary>
        /// Checks emptiness first, then the width and height limits in that order, with one tip
        /// at a time.
        /// </summary>
        private bool ValidateData()
        {
            if (0 == m_WidthTxtBox.Text.Length)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_WidthTextEmpty"), m_WidthTxtBox);
                return false;
            }
            if (0 == m_HeightTxtBox.Text.Length)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_HeightTextEmpty"), m_HeightTxtBox);
                return false;
            }
            // Pasted text that is no number reads as 0 and gets the minimum tip.
            int iWidth, iHeight;
            int.TryParse(m_WidthTxtBox.Text, out iWidth);
            int.TryParse(m_HeightTxtBox.Text, out iHeight);
            // The parsed values are stored before the range checks, so the working size holds them
            // even when a check fails.
            m_ModifyPhotoSize.Width     = iWidth;
            m_ModifyPhotoSize.Height    = iHeight;
            if (m_ModifyPhotoSize.Width > MaxSize)
            {
                ShowWidthMaxTip();
                return false;
            }
            if (m_ModifyPhotoSize.Width < MinSize)
            {
                ShowWidthMinTip();
                return false;
            }
            if (m_ModifyPhotoSize.Height > MaxSize)
            {
                ShowHeightMaxTip();
                return false;
            }
            if (m_ModifyPhotoSize.Height < MinSize)
            {
                ShowHeightMinTip();
                return false;
            }
            return true;
        }
        
        private void ShowWidthMaxTip()
        {
            // The localized text takes the limit as its {0} argument.
            string sTemp = PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_PixWidthMax");
            sTemp = string.Format(sTemp, MaxSize);
            ErrorTip.ShowTip(sTemp, m_WidthTxtBox);
        }
        private void ShowWidthMinTip()
        {
            string sTemp = PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_PixWidthMin");
            sTemp = string.Format(sTemp, MinSize);
            ErrorTip.ShowTip(sTemp, m_WidthTxtBox);
        }
        private void ShowHeightMaxTip()
        {
            string sTemp = PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_PixHeightMax");
            sTemp = string.Format(sTemp, MaxSize);
            ErrorTip.ShowTip(sTemp, m_HeightTxtBox);
        }
        private void ShowHeightMinTip()
        {
            string sTemp = PhoebeGlobalUtil.GetStringByID("SID_SizeAdjust_PixHeightMin");
            sTemp = string.Format(sTemp, MinSize);
            ErrorTip.ShowTip(sTemp, m_HeightTxtBox);
        }
        
        private void RaiseSizeAdjustEvent(SizeAdjustEnum sizeAdjustEnum)
        {
            // Size is a value type, so the event keeps the working size as it is now, even if the
            // boxes change later.
            SizeAdjustData sizeAdjustData = new SizeAdjustData(m_ModifyPhotoSize, sizeAdjustEnum);
            this.DoRaiseSizeAdjustEvent(sizeAdjustData);
        }
        private void DoRaiseSizeAdjustEvent(SizeAdjustData sizeAdjustData)
        {
            
            SizeEffectEventArgs sizeEffectEventArgs = new SizeEffectEventArgs(PhotoEvents.SizeEffectEvent, sizeAdjustData);
            this.RaiseEvent(sizeEffectEventArgs);
            
        }
        /// <summary>
        /// Makes the given size the new original and resets the working size and the controls to
        /// 100 percent of it.
        /// </summary>
        public void UpdateSizeToSizeOp(Size newSize)
        {
            this.OrginPhotoSize = newSize;
            UpdatePersent(100);
        }
        /// <summary>
        /// Sets the percent without clamping and rescales both sizes from the original, then
        /// refreshes the controls; for example, 25 on an 800x600 original gives 200x150.
        /// </summary>
        public void UpdatePersent(int iCurrentPersent)
        {
            this.m_CurrentPersent = iCurrentPersent;
            this.m_ModifyPhotoSize.Width = OrginPhotoSize.Width * m_CurrentPersent / 100;
            this.m_ModifyPhotoSize.Height = OrginPhotoSize.Height * m_CurrentPersent / 100;
            UpdateDataToUI();
        }
    }
}
