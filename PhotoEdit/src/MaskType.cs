/*
 * Lists three text box input masks: any text, integers, or decimals.
 */
using System;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 文本框输入掩码
    /// </summary>
    public enum MaskType
    {
        Any,
        Integer,
        Decimal
    }
}
