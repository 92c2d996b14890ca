using System.Windows.Controls.Primitives;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 程序统一的切换按钮 (uses ToggleButton's look and behaviour)
    /// </summary>
    public class NEToggleButton : ToggleButton
    {
    }
}
