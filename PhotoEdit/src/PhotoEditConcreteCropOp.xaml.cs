/*
 * Runs the crop settings panel: a ratio combo box, a width box, a height box, a rotate button, and
 * apply and cancel buttons, all found by name in OnApplyTemplate and wired to handlers here. The
 * host first sets OrginPhotoSize, which fixes the image size and the crop limits, and then calls
 * InitDatas to start in free mode at half the image. An edit in a focused box is parsed and
 * clamped to m_MaxCropWidth or m_MaxCropHeight; in a ratio mode it also recomputes the other box.
 * Accepted changes end in RaiseCropSizeChangedEvent, which sends the mode and size upward as a
 * routed CropEffectEvent; Apply and Cancel send the same event with zero sizes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 图片截图编辑控件
    /// </summary>
    public class PhotoEditConcreteCropOp : PhotoControlBase, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// 资源字典文件
        /// </summary>
        private const string m_ResXaml = "PhotoEditConcreteCropOpRes.xaml";

        /// <summary>
        /// 截图模式
        /// </summary>
        private CropMode m_CropMode;

        /// <summary>
        /// 最大可以截取宽度
        /// </summary>
        private int m_MaxCropWidth;

        /// <summary>
        /// 最大可以截取高度
        /// </summary>
        private int m_MaxCropHeight;

        /// <summary>
        /// 应用按钮
        /// </summary>
        private ButtonItem m_ApplyBtn;

        /// <summary>
        /// 取消按钮
        /// </summary>
        private ButtonItem m_CancelBtn;

        /// <summary>
        /// 比例选择
        /// </summary>
        private ComboBox m_CropComboBox;

        /// <summary>
        /// 宽度输入框
        /// </summary>
        private TextBox m_WidthBox;

        /// <summary>
        /// 高度输入框
        /// </summary>
        private TextBox m_HeightBox;

        /// <summary>
        /// 旋转按钮
        /// </summary>
        private ButtonItem m_RotateButton;

        /// <summary>
        /// 图片宽度
        /// </summary>
        private int m_ImageWidth = 1;

        /// <summary>
        /// 图片高度
        /// </summary>
        private int m_ImageHeight = 1;

        /// <summary>
        /// 原始照片大小
        /// </summary>
        private Size m_OrignPhotoSize = new Size();

        /// <summary>
        /// 构造函数
        /// </summary>
        public PhotoEditConcreteCropOp() : base(m_ResXaml)
        {
        }

        /// <summary>
        /// 原始图片设置
        /// </summary>
        public Size OrginPhotoSize
        {
            get { return m_OrignPhotoSize; }
            set
            {
                m_OrignPhotoSize = value;
                // The double size is truncated, not rounded, so a width of 1023.7 becomes 1023.
                m_ImageWidth = (int)m_OrignPhotoSize.Width;
                m_ImageHeight = (int)m_OrignPhotoSize.Height;
                // The limits are reset to the whole image whatever mode is selected, and the text
                // boxes keep their old text until InitDatas or a mode change rewrites them.
                m_MaxCropWidth = m_ImageWidth;
                m_MaxCropHeight = m_ImageHeight;
            }
        }

        /// <summary>
        /// 设置框大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetCropSize(int width, int height)
        {
            // The TextChanged handlers act only on a box that has focus, so moving focus to this
            // control first keeps these values from being clamped or re-proportioned.
            this.Focus();
            m_WidthBox.Text = width.ToString();
            m_HeightBox.Text = height.ToString();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitDatas()
        {
            // Changing the index raises SelectionChanged, which may write the boxes and raise an
            // event of its own; setting 0 again when it is already 0 raises nothing, so the mode
            // is also set by hand below.
            m_CropComboBox.SelectedIndex = 0;
            m_CropMode = CropMode.FreeCrop;
            // The last writes win: for a 1000x600 image the boxes end at 500 and 300 whatever
            // SelectionChanged wrote, and one event carries that final size.
            SetCropSize(m_ImageWidth / 2, m_ImageHeight / 2);
            RaiseCropSizeChangedEvent();
        }

        /// <summary>
        /// 外部进入控件初始化函数
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PhotoEdit;component/resource/PhotoEditConcreteCropOpRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// 应用模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each call of OnApplyTemplate adds one more Loaded subscription.
            this.Loaded += new RoutedEventHandler(OnLoaded);
            m_ApplyBtn = this.FindName("ApplyBtn") as ButtonItem;
            m_CancelBtn = this.FindName("CancelBtn") as ButtonItem;
            // The apply and cancel handlers are wired only when both buttons are found.
            if (null != m_ApplyBtn && null != m_CancelBtn)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }
            m_RotateButton = this.FindName("PART_RotateBtn") as ButtonItem;
            if (null != m_RotateButton)
            {
                m_RotateButton.Click += new RoutedEventHandler(m_RotateButton_Click);
            }
            m_CropComboBox = this.FindName("PART_ClipSizeComboBox") as ComboBox;
            if (null != m_CropComboBox)
            {
                m_CropComboBox.SelectionChanged += new SelectionChangedEventHandler(m_CropComboBox_SelectionChanged);
                m_CropComboBox.DropDownOpened += new System.EventHandler(m_CropComboBox_DropDownOpened);
            }
            m_WidthBox = this.FindName("WidthTextBox") as TextBox;
            m_HeightBox = this.FindName("HeightTextBox") as TextBox;
            if (null != m_WidthBox && null != m_HeightBox)
            {
                // Both boxes share one digit filter; each box gets its own TextChanged handler,
                // because each one recomputes the other box.
                m_WidthBox.PreviewTextInput += new TextCompositionEventHandler(this.TextBox_PreviewTextInput);
                m_WidthBox.TextChanged += new TextChangedEventHandler(m_WidthBox_TextChanged);
                m_HeightBox.PreviewTextInput += new TextCompositionEventHandler(this.TextBox_PreviewTextInput);
                m_HeightBox.TextChanged += new TextChangedEventHandler(m_HeightBox_TextChanged);
            }
        }

        /// <summary>
        /// 限定桌面部分的选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_CropComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ComboBoxItem item = m_CropComboBox.FindName("DesktopItem") as ComboBoxItem;
            if (null != item)
            {
                int desktopWidth;
                int desktopHeight;
                // The desktop choice is offered only when the image is at least as large as the
                // primary screen in both directions: a 1920x1080 screen with a 1600x1200 image
                // hides it, because 1920 > 1600.
                System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                desktopWidth = rect.Width;
                desktopHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                if (desktopWidth > m_ImageWidth || desktopHeight > m_ImageHeight)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                else
                {
                    item.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 限定数据输入框只能为数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int typedNumber;
            // Only text that parses as an int gets through, so digits pass and letters, "-" and
            // "." are marked handled and never reach the box.
            if (int.TryParse(e.Text, out typedNumber))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 界面切换横屏和竖屏的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_RotateButton_Click(object sender, RoutedEventArgs e)
        {
            // Only free mode swaps, since in a ratio mode the swapped pair would break the ratio.
            // Example: with an 800x500 image and boxes 700 and 400, the swap gives 400 and 700,
            // and the height is then cut to 500.
            if (m_CropMode == CropMode.FreeCrop)
            {
                string temp = m_WidthBox.Text;
                m_WidthBox.Text = m_HeightBox.Text;
                m_HeightBox.Text = temp;
                // The swapped sizes are clamped to the image, as typing them would be.
                int width, height;
                if (int.TryParse(m_WidthBox.Text, out width) && width > m_MaxCropWidth)
                {
                    m_WidthBox.Text = m_MaxCropWidth.ToString();
                }
                if (int.TryParse(m_HeightBox.Text, out height) && height > m_MaxCropHeight)
                {
                    m_HeightBox.Text = m_MaxCropHeight.ToString();
                }
                // Unparsable text is left as it is; the event below fires only when both boxes
                // parse.
                RaiseCropSizeChangedEvent();
            }
        }

        /// <summary>
        /// 截图模式发生变化的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_CropComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mode comes from the list position, so the order of the combo box items must
            // match the CropMode order.
            m_CropMode = (CropMode)((sender as ComboBox).SelectedIndex);
            // Indices after SixteenToNine are shifted down by one, so the item right after
            // SixteenToNine has no mode of its own and shares its number with the next one.
            if (m_CropMode > CropMode.SixteenToNine)
            {
                m_CropMode -= 1;
            }
            // The fixed-size modes write constant sizes and do not change m_MaxCropWidth or
            // m_MaxCropHeight, so the limits left by the previous mode still apply to later
            // typing.
            if (m_CropMode == CropMode.POPO)
            {
                m_WidthBox.Text = 40.ToString();
                m_HeightBox.Text = 40.ToString();
            }
            else if (m_CropMode == CropMode.ZENVALORBLOG)
            {
                m_WidthBox.Text = 60.ToString();
                m_HeightBox.Text = 60.ToString();
            }
            else if (m_CropMode == CropMode.Desktop)
            {
                // The desktop size comes from the primary screen bounds; the drop-down handler
                // offers this item only when the image is at least that large.
                m_WidthBox.Text = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString();
                m_HeightBox.Text = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
            }
            else
            {
                // The limits are set before the boxes are written. The written values are half the
                // image, so they fall within the new limits.
                AdjustMaxCropSize(m_CropMode);
                AdjustCropSize(m_CropMode);
            }
            RaiseCropSizeChangedEvent();
        }

        /// <summary>
        /// 调整裁剪的区域大小
        /// </summary>
        /// <param name="cropMode"></param>
        private void AdjustCropSize(CropMode cropMode)
        {
            if (cropMode == CropMode.FreeCrop)
            {
                // Free mode ignores ratios and starts at half of each side.
                m_HeightBox.Text = (m_ImageHeight / 2).ToString();
                m_WidthBox.Text = (m_ImageWidth / 2).ToString();
                return;
            }
            // The image's own width-to-height ratio, e.g. 1000x600 gives 1.667; m_ImageHeight
            // starts at 1, so this division is safe before a size is set.
            double orignalScaleValue = (double)m_ImageWidth / (double)m_ImageHeight;
            double ratioScale = 0;
            switch (cropMode)
            {
                case CropMode.OrignalScale:
                    ratioScale = orignalScaleValue;
                    break;
                case CropMode.OneToOne:
                    ratioScale = 1;
                    break;
                case CropMode.FourToThree:
                    ratioScale = 4.0 / 3.0;
                    break;
                case CropMode.ThreeToTwo:
                    ratioScale = 3.0f / 2.0f;
                    break;
                case CropMode.SixteenToNine:
                    ratioScale = 16.0 / 9.0;
                    break;
            }
            // Modes without a case keep ratioScale at 0 and leave both boxes unchanged.
            if (ratioScale != 0)
            {
                // A ratio no wider than the image is fixed by half the height, otherwise by half
                // the width. For 1000x600, 4:3 gives height 300 and width 400, and 16:9 (1.778 >
                // 1.667) gives width 500 and height (int)(500 / 1.778) = 281.
                if (ratioScale <= orignalScaleValue)
                {
                    int cropableHeight = m_ImageHeight / 2;
                    m_HeightBox.Text = cropableHeight.ToString();
                    m_WidthBox.Text = ((int)(cropableHeight * ratioScale)).ToString();
                }
                else
                {
                    int cropableWidth = m_ImageWidth / 2;
                    m_WidthBox.Text = cropableWidth.ToString();
                    m_HeightBox.Text = ((int)(cropableWidth / ratioScale)).ToString();
                }
            }
        }

        /// <summary>
        /// 调整裁剪大小
        /// </summary>
        /// <param name="cropMode"></param>
        private void AdjustMaxCropSize(CropMode cropMode)
        {
            // Each limit is the largest box of that ratio that fits in the image. Example
            // 1000x600: 4:3 gives width min(1000, 800) = 800 and height 600; 16:9 gives width 1000
            // and height Math.Round(562.5) = 562, since Math.Round rounds halves to even.
            switch (cropMode)
            {
                case CropMode.FreeCrop:
                case CropMode.OrignalScale:
                    m_MaxCropWidth = m_ImageWidth;
                    m_MaxCropHeight = m_ImageHeight;
                    break;
                case CropMode.OneToOne:
                    m_MaxCropWidth = Math.Min(m_ImageWidth, m_ImageHeight);
                    m_MaxCropHeight = m_MaxCropWidth;
                    break;
                case CropMode.FourToThree:
                    m_MaxCropWidth = (int)Math.Min(m_ImageWidth, Math.Round((m_ImageHeight * 4.0 / 3.0)));
                    m_MaxCropHeight = (int)Math.Min(m_ImageHeight, Math.Round((m_MaxCropWidth * 3.0 / 4)));
                    break;
                case CropMode.ThreeToTwo:
                    m_MaxCropWidth = (int)Math.Min(m_ImageWidth, Math.Round((m_ImageHeight * 3.0 / 2.0)));
                    m_MaxCropHeight = (int)Math.Min(m_ImageHeight, Math.Round((m_MaxCropWidth * 2.0 / 3)));
                    break;
                case CropMode.SixteenToNine:
                    m_MaxCropWidth = (int)Math.Min(m_ImageWidth, Math.Round((m_ImageHeight * 16.0 / 9.0)));
                    m_MaxCropHeight = (int)Math.Min(m_ImageHeight, Math.Round((m_MaxCropWidth * 9.0 / 16)));
                    break;
            }
        }

        /// <summary>
        /// 高度输入框内容发生变化时候的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_HeightBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set from code while the box lacks focus is ignored here. This stops the width
            // handler's write into this box from bouncing back, and it lets SetCropSize write
            // values unchanged.
            if (!m_HeightBox.IsFocused)
            {
                return;
            }
            int height;
            int width;
            string original = m_HeightBox.Text;
            string heightText = this.m_HeightBox.Text;
            // A pasted negative number is refused like any other text that is no size.
            if (!int.TryParse(heightText, out height) || height < 0)
            {
                // Writing "0" runs this handler again on "0", which ends in the leading-zero
                // branch; this call then carries on with height 0, so the width also becomes 0.
                height = 0;
                this.m_HeightBox.Text = "0";
            }
            else
            {
                // A leading zero is stripped: typing "05" rewrites the box to "5". That write runs
                // this handler again, which checks the limit, sets the width and raises the event,
                // so this call just returns.
                if (original.StartsWith("0"))
                {
                    m_HeightBox.Text = height.ToString();
                    return;
                }
                // The clamped value goes through the same nested run: with a limit of 600, typing
                // 900 leaves "600", and the nested call computes the width.
                if (height > m_MaxCropHeight)
                {
                    height = m_MaxCropHeight;
                    this.m_HeightBox.Text = height.ToString();
                    return;
                }
            }
            // Integer arithmetic truncates: a 1000x600 image at height 301 gives width
            // 1000*301/600 = 501, and 4:3 at height 301 gives 401.
            switch (m_CropMode)
            {
                case CropMode.OrignalScale:
                    width = m_ImageWidth * height / m_ImageHeight;
                    break;
                case CropMode.OneToOne:
                    width = height;
                    break;
                case CropMode.FourToThree:
                    width = height * 4 / 3;
                    break;
                case CropMode.ThreeToTwo:
                    width = height * 3 / 2;
                    break;
                case CropMode.SixteenToNine:
                    width = height * 16 / 9;
                    break;
                // Free, fixed-size and desktop modes do not link the two sides; only the edited
                // size is reported.
                default:
                    RaiseCropSizeChangedEvent();
                    return;
            }
            m_WidthBox.Text = width.ToString();
            RaiseCropSizeChangedEvent();
        }

        /// <summary>
        /// 宽度输入框内容发生变化时候的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_WidthBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_WidthBox.IsFocused)
            {
                return;
            }
            int height;
            int width;
            string original = m_WidthBox.Text;
            string widthText = this.m_WidthBox.Text;
            // Same steps as the height handler, with the sides swapped: invalid or negative text
            // becomes "0", a leading zero is stripped, and values above m_MaxCropWidth are
            // clamped, each rewrite letting the nested call finish the work.
            if (!int.TryParse(widthText, out width) || width < 0)
            {
                width = 0;
                this.m_WidthBox.Text = "0";
            }
            else
            {
                if (original.StartsWith("0"))
                {
                    m_WidthBox.Text = width.ToString();
                    return;
                }
                if (width > m_MaxCropWidth)
                {
                    width = m_MaxCropWidth;
                    this.m_WidthBox.Text = width.ToString();
                    return;
                }
            }
            // Height follows width with integer division: 16:9 at width 500 gives 500*9/16 = 281.
            switch (m_CropMode)
            {
                case CropMode.OrignalScale:
                    height = m_ImageHeight * width / m_ImageWidth;
                    break;
                case CropMode.OneToOne:
                    height = width;
                    break;
                case CropMode.FourToThree:
                    height = width * 3 / 4;
                    break;
                case CropMode.ThreeToTwo:
                    height = width * 2 / 3;
                    break;
                case CropMode.SixteenToNine:
                    height = width * 9 / 16;
                    break;
                default:
                    RaiseCropSizeChangedEvent();
                    return;
            }
            m_HeightBox.Text = height.ToString();
            RaiseCropSizeChangedEvent();
        }

        /// <summary>
        /// 触发尺寸大小变更事件
        /// </summary>
        private void RaiseCropSizeChangedEvent()
        {
            int height;
            int width;
            // When either box is empty or does not parse, nothing is sent, so listeners keep the
            // last size they received.
            if (int.TryParse(m_WidthBox.Text, out width) && int.TryParse(m_HeightBox.Text, out height))
            {
                CropOperationData data = new CropOperationData(CropOperationEnum.CropSizeChanged, m_CropMode, width, height);
                DoRaiseCropEvent(data);
            }
        }

        /// <summary>
        /// 触发截图事件
        /// </summary>
        /// <param name="data"></param>
        private void DoRaiseCropEvent(CropOperationData data)
        {
            // The event is raised as a routed event from this control, so hosts higher in the
            // element tree can handle it.
            CropEffectEventArgs args = new CropEffectEventArgs(PhotoEvents.CropEffectEvent, data);
            this.RaiseEvent(args);
        }

        /// <summary>
        /// 截图加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Marks the content as loaded, so that InitializeComponent does not load the resource
            // again; OnRemoveControl clears the mark.
            m_contentLoaded = true;
        }

        /// <summary>
        /// 应用按钮处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Apply carries only the mode; width and height are sent as 0, so the receiver must
            // keep the last size from CropSizeChanged.
            CropOperationData data = new CropOperationData(CropOperationEnum.Apply, m_CropMode, 0, 0);
            DoRaiseCropEvent(data);
        }

        /// <summary>
        /// 取消按钮处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CropOperationData data = new CropOperationData(CropOperationEnum.Cancel, m_CropMode, 0, 0);
            DoRaiseCropEvent(data);
        }

        /// <summary>
        /// 移除控件
        /// </summary>
        /// <param name="e"></param>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            // Clearing the mark lets a later InitializeComponent load the resource again.
            m_contentLoaded = false;
        }
    }

    /// <summary>
    /// 截图操作
    /// </summary>
    public class CropOperationData
    {
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width;

        /// <summary>
        /// 高度
        /// </summary>
        public int Height;

        /// <summary>
        /// 操作枚举
        /// </summary>
        public CropOperationEnum CropOperation;

        /// <summary>
        /// 截图模式
        /// </summary>
        public CropMode CropMode;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="opEnum"></param>
        /// <param name="cropMode"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public CropOperationData(CropOperationEnum opEnum, CropMode cropMode, int width, int height)
        {
            // Width and Height are the box values for CropSizeChanged and 0 for Apply and Cancel.
            CropOperation = opEnum;
            CropMode = cropMode;
            Width = width;
            Height = height;
        }
    }
}
