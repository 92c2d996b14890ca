using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 程序统一的滑块 (uses Slider's look and behaviour)
    /// </summary>
    public class NESlider : Slider
    {
    }
}
