using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Communication 回调主程序的入口, set by the start program.
    /// </summary>
    public static class CommunicationAccessPhoebe
    {
        // 将主窗口提到最前
        public static GlobalDelegateWithNoArgs m_BringWindowToTopDelegate;
    }
}
