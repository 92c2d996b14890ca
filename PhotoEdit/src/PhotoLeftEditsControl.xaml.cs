/*
 * Runs the left editing column: five named StackPanels, each inside an NEItemSection that expands
 * and collapses. On the first Loaded it creates one operation control per panel, and it keeps the
 * crop, one-key and advanced controls in fields. Expanding or collapsing a section calls a
 * callback the host has set through write-only properties, or resets the size control. The host
 * then passes photo sizes through UpdateOrginPhotoSizeToOp, InitOrginPhotoSizeToOp and
 * SetCropData. These reach the size and crop controls only after Loaded has filled the panels,
 * because each lookup needs exactly one child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PhotoLeftEditsControl.xaml 的交互逻辑
    /// </summary>
    public class PhotoLeftEditsControl : PhotoControlBase, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        ///XAML文件的资源字典
        /// </summary>
        private const string m_xaml = "PhotoLeftEditsControlRes.xaml";

        /// <summary>
        /// 直接编辑操作窗口控件
        /// </summary>
        protected StackPanel m_DirectAdjustStackPanel;

        /// <summary>
        /// 大小编辑操作窗口控件
        /// </summary>
        protected StackPanel m_SizeAdjustStackPanel;

        /// <summary>
        /// 图片剪切操作窗口控件
        /// </summary>
        protected StackPanel m_ImageClipStackPanel;

        /// <summary>
        /// 图片一键特效窗口控件
        /// </summary>
        protected StackPanel m_OneKeyAdjustStackPanel;

        /// <summary>
        /// 高级调整窗口控件
        /// </summary>
        protected StackPanel m_AdvancedAdjustStackPanel;

        /// <summary>
        /// 操作类型
        /// </summary>
        protected PhotoEditOptTypes m_OperationType;

        /// <summary>
        /// 图片一键特效窗口控件 
        /// </summary>
        private PhotoEditConcretePhotoEffectOp m_photoEditConcretePhotoEffectOp = null;

        /// <summary>
        /// 图片剪切窗口控件
        /// </summary>
        private PhotoEditConcreteCropOp m_photoEditConcreteCropOp = null;
        
        /// <summary>
        /// 图片高级调整窗口控件
        /// </summary>
        private PhotoEditAdvancedAdjustOperation m_photoEditAdvancedAdjustOperation = null;

        /// <summary>
        /// 剪切面板展开状态改变时候的回调
        /// </summary>
        private CropStackPanelExpandCallBack m_CropStackPanelExpandCallBack = null;

        /// <summary>
        /// 进入一键特效编辑时候的回调
        /// </summary>
        private InitOneKeyEffectCallBack m_InitOneKeyCallback = null;

        /// <summary>
        /// 进入高级调整编辑时候的回调
        /// </summary>
        private InitAdvancedAdjustCallback m_InitAdvancedAdjust = null;

        /// <summary>
        /// 更新编辑控件
        /// </summary>
        public SetContreteOperationDelegate SetContreteOperation;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PhotoLeftEditsControl():base(m_xaml)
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

        /// <summary>
        /// 应用模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            // All five names must exist in the resource; the section lookups below read .Parent
            // without a null check.
            m_DirectAdjustStackPanel = this.FindName("PART_DirectAdjustStackPanel") as StackPanel;
            m_SizeAdjustStackPanel = this.FindName("PART_SizeAdjustStackPanel") as StackPanel;
            m_ImageClipStackPanel = this.FindName("PART_ImageClipStackPanel") as StackPanel;
            m_OneKeyAdjustStackPanel = this.FindName("PART_OneKeyAdjustStackPanel") as StackPanel;
            m_AdvancedAdjustStackPanel = this.FindName("PART_AdvancedAdjustStackPanel") as StackPanel;
            
            // 添加一些事件判断
            NEItemSection section = this.m_OneKeyAdjustStackPanel.Parent as NEItemSection;
            // One-key and size react only to Expanded, that is, to opening. Crop and advanced use
            // ExpandedChanged, so they also react when they close.
            if (null != section)
            {
                section.Expanded += new RoutedEventHandler(this.OneKeyAdjustStackPanel_Expanded);
            }
            section = this.m_SizeAdjustStackPanel.Parent as NEItemSection;
            if (null != section)
            {
                section.Expanded += new RoutedEventHandler(SizeAdjustStackPanel_Expanded);
            }
            section = this.m_ImageClipStackPanel.Parent as NEItemSection;
            if (null != section)
            {
                section.ExpandedChanged += new RoutedEventHandler(this.ImageClipSection_ExpandedChanged);
            }
            section = this.m_AdvancedAdjustStackPanel.Parent as NEItemSection;
            if (null != section)
            {
                section.ExpandedChanged += new RoutedEventHandler(this.AdvancedAdjustSection_ExpandedChanged);
            }
            // Loaded is wired last, after the panels it fills have been looked up.
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        /// <summary>
        /// 每次进入Size都需要初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SizeAdjustStackPanel_Expanded(object sender, RoutedEventArgs e)
        {
            // Each time the section opens, the size control is reset through UpdatePersent(100),
            // as long as the panel holds just the one control from InitAllControll.
            if (m_SizeAdjustStackPanel.Children.Count == 1)
            {
                PhotoEditConcreteSizeOp sizeOp = (PhotoEditConcreteSizeOp)m_SizeAdjustStackPanel.Children[0];
                sizeOp.UpdatePersent(100);
            }
        }

        /// <summary>
        /// 展开状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedAdjustSection_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is NEItemSection)
            {
                NEItemSection section = (NEItemSection)sender;
                // Without m_InitAdvancedAdjust set, neither branch runs, so closing the section
                // does not cancel pending advanced changes either.
                if (null != section && null != m_InitAdvancedAdjust)
                {
                    if (section.IsExpanded)
                    {
                        // The field may still be null here if Loaded has not run; the callback
                        // receives whatever it holds.
                        m_InitAdvancedAdjust(m_photoEditAdvancedAdjustOperation);
                    }
                    else
                    {
                        if (null != m_photoEditAdvancedAdjustOperation && m_photoEditAdvancedAdjustOperation.IsAdvanceAdjustChanged)
                        {
                            // Pending advanced changes are cancelled on closing only if
                            // IsAdvanceAdjustChanged says something was changed.
                            m_photoEditAdvancedAdjustOperation.CancelAdvanceAdjustOperation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 剪切对话
        /// </summary>
        public CropStackPanelExpandCallBack CropStackPanelExpandCallBack
        {
            // The callbacks are write-only. They are read only by the section handlers, and until
            // one is set its section's expansion does nothing.
            set { m_CropStackPanelExpandCallBack = value; }
        }

        /// <summary>
        /// 一键特效
        /// </summary>
        public InitOneKeyEffectCallBack InitOneKeyEffectCallBack
        {
            set { m_InitOneKeyCallback = value; }
        }

        /// <summary>
        /// 初始化高级调整
        /// </summary>
        public InitAdvancedAdjustCallback InitAdvancedAdjustCallback
        {
            set { m_InitAdvancedAdjust = value; }
        }

        /// <summary>
        /// 一键特效对话窗口显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OneKeyAdjustStackPanel_Expanded(object sender, RoutedEventArgs e)
        {
            NEItemSection section = sender as NEItemSection;
            // IsExpanded is checked as well, so the callback runs only while the section is open,
            // and only once a callback has been set.
            if (null != section && section.IsExpanded && this.m_InitOneKeyCallback != null)
            {
                m_InitOneKeyCallback(m_photoEditConcretePhotoEffectOp);
            }
        }

        /// <summary>
        /// 图片剪切对话框扩展
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageClipSection_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is NEItemSection)
            {
                NEItemSection section = sender as NEItemSection;
                if (null != section && null != m_CropStackPanelExpandCallBack)
                {
                    // The host is told the new state both on opening (true) and on closing
                    // (false).
                    m_CropStackPanelExpandCallBack(section.IsExpanded);
                }
            }
        }

        /// <summary>
        /// 每次进入剪切相关的时候需要初始数据
        /// </summary>
        public void InitCropControlData()
        {
            // Does nothing before the first Loaded has created the crop control.
            if (null != this.m_photoEditConcreteCropOp)
            {
                m_photoEditConcreteCropOp.InitDatas();
            }
        }

        /// <summary>
        /// 加载完成事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The operation controls are added on the first Loaded only; a second Loaded keeps
            // them, so each panel holds one child for the Count == 1 checks elsewhere.
            m_contentLoaded = true;
            if (null == m_photoEditConcreteCropOp)
            {
                InitAllControll();
            }
        }

        /// <summary>
        /// 隐藏某个窗口
        /// </summary>
        /// <param name="op"></param>
        public void HidePanel(PhotoEditOptTypes op)
        {
            // Each case collapses the matching section by setting IsExpanded to false; values with
            // no case, and panels or sections that are missing, are skipped.
            switch (op)
            {
                case PhotoEditOptTypes.Advance:
                    if (m_AdvancedAdjustStackPanel != null)
                    {
                        NEItemSection section = m_AdvancedAdjustStackPanel.Parent as NEItemSection;
                        if (null != section)
                        {
                            section.IsExpanded = false;
                        }
                    }
                    break;
                case PhotoEditOptTypes.CLIP:
                    if (m_ImageClipStackPanel != null)
                    {
                        NEItemSection section = m_ImageClipStackPanel.Parent as NEItemSection;
                        if (null != section)
                        {
                            section.IsExpanded = false;
                        }
                    }
                    break;
                case PhotoEditOptTypes.ROTATE:
                    if (m_DirectAdjustStackPanel != null)
                    {
                        NEItemSection section = m_DirectAdjustStackPanel.Parent as NEItemSection;
                        if (null != section)
                        {
                            section.IsExpanded = false;
                        }
                    }
                    break;
                case PhotoEditOptTypes.SIZE:
                    if (m_SizeAdjustStackPanel!= null)
                    {
                        NEItemSection section = m_SizeAdjustStackPanel.Parent as NEItemSection;
                        if (null != section)
                        {
                            section.IsExpanded = false;
                        }
                    }
                    break;
                case PhotoEditOptTypes.OneKey:
                    if (m_OneKeyAdjustStackPanel != null)
                    {
                        NEItemSection section = m_OneKeyAdjustStackPanel.Parent as NEItemSection;
                        if (null != section)
                        {
                            section.IsExpanded = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 一键调整面板是否展开
        /// </summary>
        /// <returns></returns>
        public bool IsOneKeyEffectPanelExpanded()
        {
            // Returns false when the panel or its NEItemSection is missing; the three checks below
            // follow the same rule.
            if (m_OneKeyAdjustStackPanel != null)
            {
                NEItemSection section = m_OneKeyAdjustStackPanel.Parent as NEItemSection;
                if (null != section)
                {
                    return section.IsExpanded;
                }
            }
            return false;
        }

        /// <summary>
        /// 高级调整面板是否展开
        /// </summary>
        /// <returns></returns>
        public bool IsAdvanceEffectPanelExpanded()
        {
            if (m_AdvancedAdjustStackPanel != null)
            {
                NEItemSection section = m_AdvancedAdjustStackPanel.Parent as NEItemSection;
                if (null != section)
                {
                    return section.IsExpanded;
                }
            }
            return false;
        }

        /// <summary>
        /// 尺寸调整是否展开
        /// </summary>
        /// <returns></returns>
        public bool IsSizeEffectPanelExpanded()
        {
            if (m_SizeAdjustStackPanel!= null)
            {
                NEItemSection section = m_SizeAdjustStackPanel.Parent as NEItemSection;
                if (null != section)
                {
                    return section.IsExpanded;
                }
            }
            return false;
        }

        /// <summary>
        /// 裁剪是否展开
        /// </summary>
        /// <returns></returns>
        public bool IsClipEffectPanelExpanded()
        {
            if (m_ImageClipStackPanel != null)
            {
                NEItemSection section = m_ImageClipStackPanel.Parent as NEItemSection;
                if (null != section)
                {
                    return section.IsExpanded;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取一键特效控件
        /// </summary>
        /// <returns></returns>
        public PhotoEditConcretePhotoEffectOp GetPhotoEditConcretePhotoEffectOp()
        {
            // If the field is empty it falls back to the panel's single child. The cast throws if
            // that child is some other type, and null is returned when the panel has zero or
            // several children.
            if (null == m_photoEditConcretePhotoEffectOp && m_OneKeyAdjustStackPanel.Children.Count == 1)
            {
                m_photoEditConcretePhotoEffectOp = (PhotoEditConcretePhotoEffectOp)m_OneKeyAdjustStackPanel.Children[0];
            }
            return m_photoEditConcretePhotoEffectOp;
        }

        /// <summary>
        /// 获取高级调整面板
        /// </summary>
        /// <returns></returns>
        public PhotoEditAdvancedAdjustOperation GetPhotoEditAdvancedAjustOperation()
        {
            if (null == m_photoEditAdvancedAdjustOperation && m_AdvancedAdjustStackPanel.Children.Count == 1)
            {
                m_photoEditAdvancedAdjustOperation = (PhotoEditAdvancedAdjustOperation)m_AdvancedAdjustStackPanel.Children[0];
            }
            return m_photoEditAdvancedAdjustOperation;
        }

        /// <summary>
        /// 隐藏所有面板
        /// </summary>
        public void HideAllPanel()
        {
            // Every section is collapsed in turn; this calls HidePanel once for each of the five
            // types.
            HidePanel(PhotoEditOptTypes.Advance);
            HidePanel(PhotoEditOptTypes.CLIP);
            HidePanel(PhotoEditOptTypes.SIZE);
            HidePanel(PhotoEditOptTypes.ROTATE);
            HidePanel(PhotoEditOptTypes.OneKey);
        }

        /// <summary>
        /// 窗口被移除
        /// </summary>
        /// <param name="e"></param>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }

        /// <summary>
        /// 初始化所有控件
        /// </summary>
        protected void InitAllControll()
        {
            // Creates one control per panel in this order. Only the crop, one-key and advanced
            // controls are kept in fields; the rotate and size controls are reached through the
            // panel children.
            SetContreteOp(PhotoEditOptTypes.ROTATE);
            SetContreteOp(PhotoEditOptTypes.CLIP);
            SetContreteOp(PhotoEditOptTypes.SIZE);
            SetContreteOp(PhotoEditOptTypes.OneKey);
            SetContreteOp(PhotoEditOptTypes.Advance);
        }

        /// <summary>
        /// 设置具体操作控件
        /// </summary>
        /// <param name="op"></param>
        public void SetContreteOp(PhotoEditOptTypes op)
        {
            // m_OperationType records the last type passed in, so after InitAllControll it holds
            // Advance.
            m_OperationType = op;
            switch (m_OperationType)
            {
                case PhotoEditOptTypes.Advance:
                    // Every call makes a new control and stores it even when the panel is missing.
                    // Calling again for the same type adds a second child, after which the
                    // Children.Count == 1 lookups in this class skip that panel.
                    PhotoEditAdvancedAdjustOperation advanceAdjust = new PhotoEditAdvancedAdjustOperation();
                    m_photoEditAdvancedAdjustOperation = advanceAdjust;
                    if (m_AdvancedAdjustStackPanel != null)
                    {
                        m_AdvancedAdjustStackPanel.Children.Add(advanceAdjust);
                    }
                    break;
                case PhotoEditOptTypes.CLIP:
                    PhotoEditConcreteCropOp cropOp = new PhotoEditConcreteCropOp();
                    m_photoEditConcreteCropOp = cropOp;
                    if (m_ImageClipStackPanel != null)
                    {
                        m_ImageClipStackPanel.Children.Add(cropOp);
                    }
                    break;
                case PhotoEditOptTypes.ROTATE:
                    PhotoEditConcreteRotateOp rotateOp = new PhotoEditConcreteRotateOp();
                    if (m_DirectAdjustStackPanel != null)
                    {
                        m_DirectAdjustStackPanel.Children.Add(rotateOp);
                    }
                    break;
                case PhotoEditOptTypes.SIZE:
                    PhotoEditConcreteSizeOp sizeOp = new PhotoEditConcreteSizeOp();
                    if (m_SizeAdjustStackPanel != null)
                    {
                        m_SizeAdjustStackPanel.Children.Add(sizeOp);
                    }
                    break;
                case PhotoEditOptTypes.OneKey:
                    PhotoEditConcretePhotoEffectOp photoEffectOp = new PhotoEditConcretePhotoEffectOp();
                    this.m_photoEditConcretePhotoEffectOp = photoEffectOp;
                    if (m_OneKeyAdjustStackPanel != null)
                    {
                        m_OneKeyAdjustStackPanel.Children.Add(photoEffectOp);
                    }
                    break;
            }
        }

        /// <summary>
        /// 更新尺寸大小和剪切大小
        /// </summary>
        /// <param name="orginSize"></param>
        public void UpdateOrginPhotoSizeToOp(Size orginSize)
        {
            // Both update paths give the crop control the same size, which resets its limits to
            // the whole image but leaves its boxes and mode unchanged.
            if (m_SizeAdjustStackPanel.Children.Count == 1)
            {
                PhotoEditConcreteSizeOp sizeOp = (PhotoEditConcreteSizeOp)(m_SizeAdjustStackPanel.Children[0]);
                sizeOp.UpdateSizeToSizeOp(orginSize);
            }
            if (m_ImageClipStackPanel.Children.Count == 1)
            {
                PhotoEditConcreteCropOp cropOp = (PhotoEditConcreteCropOp)(m_ImageClipStackPanel.Children[0]);
                cropOp.OrginPhotoSize = orginSize;
            }
        }

        /// <summary>
        /// 初始化图片大小数据到面板中
        /// </summary>
        /// <param name="orginSize"></param>
        public void InitOrginPhotoSizeToOp(Size orginSize)
        {
            // Used when a photo is first shown; InitSizeData rebuilds the size control's fields,
            // unlike UpdateSizeToSizeOp.
            if (m_SizeAdjustStackPanel.Children.Count == 1)
            {
                PhotoEditConcreteSizeOp sizeOp = (PhotoEditConcreteSizeOp)(m_SizeAdjustStackPanel.Children[0]);
                sizeOp.InitSizeData(orginSize);
            }
            if (m_ImageClipStackPanel.Children.Count == 1)
            {
                PhotoEditConcreteCropOp cropOp = (PhotoEditConcreteCropOp)(m_ImageClipStackPanel.Children[0]);
                cropOp.OrginPhotoSize = orginSize;
            }
        }

        public bool IsOneKeyEffectInProcess
        {
            set
            {
                if (m_photoEditConcretePhotoEffectOp != null)
                {
                    // Write-only; the flag is passed on to the one-key control, and it is dropped
                    // if that control has not been created yet.
                    m_photoEditConcretePhotoEffectOp.IsInProcess = value;
                }
            }
        }

        public void SetCropContentSize(int width, int height)
        {
            if (null != m_photoEditConcreteCropOp)
            {
                // The size is written to the crop boxes as given, with no clamping or ratio step.
                m_photoEditConcreteCropOp.SetCropSize(width, height);
            }
        }

        internal void SetCropData(int width, int height)
        {
            if (null != m_photoEditConcreteCropOp)
            {
                // Resets the crop control to a new image size, then restarts it in free mode at
                // half that size: 800x600 gives 400 and 300.
                m_photoEditConcreteCropOp.OrginPhotoSize = new Size(width, height);
                m_photoEditConcreteCropOp.InitDatas();
            }
        }
    }
}
