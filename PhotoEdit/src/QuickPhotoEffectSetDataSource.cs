/*
 * Pairs a one-key effect type with its preview image, one entry for each item in the effect list.
 */
using System.Windows.Media.Imaging;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 一键特效列表的一项：特效类型与其缩略效果图
    /// </summary>
    public class QuickPhotoEffectSetDataSource
    {
        public OneKeyEffectEnum EffectType { get; set; }

        public BitmapSource EffectImg { get; set; }
    }
}
