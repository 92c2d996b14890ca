/*
 * Shows a list of one-click effect presets, each with a small preview made from the current photo,
 * and raises OneKeyEffectEvent when the user clicks one. InitEffectList shrinks the source bitmap
 * to fit a 74 by 56 slot. For each of nine effects it then clones that thumbnail, runs the effect
 * on the clone, converts the result to a WPF bitmap source and adds a data item to the list. A
 * click is resolved by hit testing to the clicked item's data source. After one event is sent,
 * IsInProcess blocks further clicks until something else clears it. The XAML load follows the same
 * m_contentLoaded guard as InitializeComponent: load once, and clear the flag on removal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhotoEdit.Wrapper;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcretePhotoEffectOp : PhotoControlBase
    {
        #region member property

        const string m_ResXaml = "PhotoEditConcretePhotoEffectOpRes.xaml";

        //将多个操作添加到特效列表
        private ListBox m_PhotoEffectListBox;
        /// <summary>
        /// Set when an effect event is raised and never cleared inside this class; it must be reset
        /// through IsInProcess before another preset click is accepted.
        /// </summary>
        private bool m_isInProcess = false;

        #endregion

        #region constructor method

        public PhotoEditConcretePhotoEffectOp()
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
            System.Uri resourceLocater = new System.Uri("/PhotoEdit;component/resource/PhotoEditConcretePhotoEffectOpRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        #endregion

        /// <summary>
        /// Setting this back to false makes preset clicks raise events again.
        /// </summary>
        public bool IsInProcess
        {
            get { return m_isInProcess; }
            set { m_isInProcess = value; }
        }

        #region override method

        /// <summary>
        /// The click handler is attached only if the named ListBox exists in the loaded XAML;
        /// InitEffectList needs that ListBox too.
        /// </summary>
        public override void OnApplyTemplate()
        {
            m_PhotoEffectListBox = FindName("QuickSetEffectListBox") as ListBox;
            this.Loaded += new RoutedEventHandler(OnLoaded);
            if (null != m_PhotoEffectListBox)
            {
                m_PhotoEffectListBox.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(m_PhotoEffectListBox_PreviewMouseLeftButtonDown);
            }
        }

        void m_PhotoEffectListBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The hit can land on any element inside an item's template. Each of them inherits the
            // item's DataContext, so any of them yields the item's data source. Clicks on empty
            // space or on visuals that are not FrameworkElements return without doing anything.
            Point currentPosition = e.GetPosition(m_PhotoEffectListBox);

            HitTestResult result = VisualTreeHelper.HitTest(m_PhotoEffectListBox, currentPosition);

            if (null == result || !(result.VisualHit is FrameworkElement))
            {
                return;
            }
            FrameworkElement element = (result.VisualHit as FrameworkElement);

            object data = element.DataContext;

            if (data is QuickPhotoEffectSetDataSource)
            {
                QuickPhotoEffectSetDataSource quickEffectDataSource = data as QuickPhotoEffectSetDataSource;

                // Because IsInProcess is checked before it is set, a second click while an effect
                // is processing raises nothing.
                if (null != quickEffectDataSource && false == IsInProcess)
                {
                    IsInProcess = true;
                    OneKeyEffectEventArgs effecEventtArg = new OneKeyEffectEventArgs(PhotoEvents.OneKeyEffectEvent, quickEffectDataSource.EffectType);
                    RaiseEvent(effecEventtArg);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        #endregion

        /// <summary>
        /// Clears the existing items first, so calling this again with a new photo replaces the
        /// previews instead of appending nine more. The bitmap must be non-null and have nonzero
        /// size. It is drawn once into a 32-bit ARGB thumbnail, and every preview starts from that
        /// thumbnail.
        /// </summary>
        public void InitEffectList(System.Drawing.Bitmap bitmap)
        {
            m_PhotoEffectListBox.Items.Clear();

            //计算生成显示缩略图的大小
            int thumbnailWidth = 0;
            int thumbnailHeight = 0;
            CalculateThumbnailSize(bitmap.Width, bitmap.Height, out thumbnailWidth, out thumbnailHeight);
            System.Drawing.Bitmap ResizeBitmap = new System.Drawing.Bitmap(thumbnailWidth, thumbnailHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(ResizeBitmap))
            {
                g.DrawImage(bitmap, 0, 0, thumbnailWidth, thumbnailHeight);
            }

            System.Drawing.Bitmap operationBitmap ;

            //初始化一键特效列表
            QuickPhotoEffectSetDataSource Lucky = new QuickPhotoEffectSetDataSource();
            Lucky.EffectType = OneKeyEffectEnum.LUCKY;
            // The effect call's return value is not used and the result is read from the same
            // bitmap. So each effect starts from an untouched clone of the thumbnail, and earlier
            // effects never carry into later previews.
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.AutoAdjustLevels(operationBitmap);
            Lucky.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            // Items appear in the order they are added, so the presets show up in the order of
            // this method.
            m_PhotoEffectListBox.Items.Add(Lucky);

            QuickPhotoEffectSetDataSource SkinWhite = new QuickPhotoEffectSetDataSource();
            SkinWhite.EffectType = OneKeyEffectEnum.SKINWHITE;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.SkinEnhance(operationBitmap);
            SkinWhite.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(SkinWhite);

            QuickPhotoEffectSetDataSource Dreamy = new QuickPhotoEffectSetDataSource();
            Dreamy.EffectType = OneKeyEffectEnum.DREAM;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.SoftGlower(operationBitmap);
            Dreamy.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(Dreamy);

            QuickPhotoEffectSetDataSource Studio = new QuickPhotoEffectSetDataSource();
            Studio.EffectType = OneKeyEffectEnum.STUDIO;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.Studio(operationBitmap);
            Studio.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(Studio);

            QuickPhotoEffectSetDataSource Lomo = new QuickPhotoEffectSetDataSource();
            Lomo.EffectType = OneKeyEffectEnum.LOMO;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.Lomo(operationBitmap);
            Lomo.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(Lomo);

            QuickPhotoEffectSetDataSource Reversal = new QuickPhotoEffectSetDataSource();
            Reversal.EffectType = OneKeyEffectEnum.REVERSAL;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.NegativePrint(operationBitmap);
            Reversal.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(Reversal);

            QuickPhotoEffectSetDataSource RestoreOld = new QuickPhotoEffectSetDataSource();
            RestoreOld.EffectType = OneKeyEffectEnum.RESTOREOLD;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.Retro(operationBitmap);
            RestoreOld.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(RestoreOld);

            QuickPhotoEffectSetDataSource BlackAndWhite = new QuickPhotoEffectSetDataSource();
            BlackAndWhite.EffectType = OneKeyEffectEnum.BLACKANDWHITE;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.Grayscale(operationBitmap);
            BlackAndWhite.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(BlackAndWhite);

            QuickPhotoEffectSetDataSource Sketch = new QuickPhotoEffectSetDataSource();
            Sketch.EffectType = OneKeyEffectEnum.SKETCH;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.Sketch(operationBitmap);
            Sketch.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(Sketch);

            QuickPhotoEffectSetDataSource OldPhoto = new QuickPhotoEffectSetDataSource();
            OldPhoto.EffectType = OneKeyEffectEnum.OLDPHOTO;
            operationBitmap = (System.Drawing.Bitmap)ResizeBitmap.Clone();
            ImageProcessWrapper.OldPhoto(operationBitmap);
            OldPhoto.EffectImg = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(operationBitmap);
            operationBitmap.Dispose();
            m_PhotoEffectListBox.Items.Add(OldPhoto);
            // Each preview holds its own copy of the pixels, so the bitmaps are released.
            ResizeBitmap.Dispose();
        }

        /// <summary>
        /// 计算显示缩略图的大小
        /// </summary>
        /// <param name="imageWidth">原始图像宽度</param>
        /// <param name="imageHeight">原始图像高度</param>
        /// <param name="thumbnailWidth">缩略图宽度</param>
        /// <param name="thumbnailHeight">缩略图高度</param>
        void CalculateThumbnailSize(int imageWidth, int imageHeight, out int thumbnailWidth, out int thumbnailHeight)
        {
            // The threshold is close to the container's own ratio, 74 / 56 ≈ 1.321, so wider
            // images are fitted by width and the rest by height. Example: 4000 × 3000 has ratio
            // 1.333, giving 74 × (int)(74 / 1.333) = 74 × 55. 3000 × 4000 has ratio 0.75, giving
            // (int)(56 × 0.75) = 42, so 42 × 56.
            double widthHeightRatio = (double)imageWidth / (double)imageHeight;
            double thresold = 1.32;

            //初始化展示控件的容器高度和宽度
            int containerWidth = 74;
            int containerHeight = 56;

            if (widthHeightRatio >= thresold)
            {
                thumbnailWidth = containerWidth;
                // A very wide strip keeps at least one pixel of height.
                thumbnailHeight = Math.Max(1, (int)(thumbnailWidth / widthHeightRatio));
            }
            else
            {
                thumbnailHeight = containerHeight;
                // The same one-pixel floor covers very tall, narrow images: 10 × 10000 gives
                // (int)(56 × 0.001) = 0, which is raised to 1.
                thumbnailWidth = Math.Max(1, (int)(thumbnailHeight * widthHeightRatio));
            }
        }

        /// <summary>
        /// Clearing the flag lets InitializeComponent load the XAML again the next time the control
        /// is attached.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }

    }
}
