/*
 * Maps a bound value to the localized tooltip text for a close button. A value of 1 gives the
 * back-to-main-window text, and every other number gives the close-program text. Conversion back
 * is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class TagToCloseTooltipConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // System.Convert.ToInt32 turns a null value into 0, so an unset value yields the
            // close-program tooltip.
            int nValue = System.Convert.ToInt32(value);

            if (nValue == 0)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_CloseProgram");
            }
            else if (nValue == 1)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_BackToMainWindow");
            }
            else
            {
                return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_CloseProgram");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
