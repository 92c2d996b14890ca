/*
 * Turns a PhotoEditOptTypes value into the localised panel title by looking up a fixed string ID
 * for each of five operations. It works one way only, because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 把编辑操作类型转换为操作面板的标题文字
    /// </summary>
    public class PhotoEditOpToTxtBlockContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or a value of another type, yields an empty title rather than an exception.
            if (!(value is PhotoEditOptTypes))
            {
                return string.Empty;
            }
            switch ((PhotoEditOptTypes)value)
            {
                case PhotoEditOptTypes.ROTATE:
                    return PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdjustDirection");
                case PhotoEditOptTypes.CLIP:
                    return PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_Crop");
                case PhotoEditOptTypes.SIZE:
                    return PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdjustSize");
                case PhotoEditOptTypes.Advance:
                    return PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_AdvancedAjust");
                case PhotoEditOptTypes.OneKey:
                    return PhoebeGlobalUtil.GetStringByID("SID_PhotoBottomEditControls_OneKeyEffect");
            }
            // Reached by any enum value without a case, which also shows an empty title.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
