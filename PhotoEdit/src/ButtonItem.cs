using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑面板与工具栏上的按钮
    /// </summary>
    public class ButtonItem : Button
    {
    }
}
