namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 一个打印任务; PrintTaskEventArgs holds it by reference.
    /// </summary>
    public class PrintTask
    {
    }
}
