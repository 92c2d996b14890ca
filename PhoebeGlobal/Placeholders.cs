// 这四个命名空间只被 using 引用，各放一个公开类型使其存在。
namespace Com.Zenvalor.Phoebe.Global
{
    /// <summary>
    /// 命名空间 Global 的占位类型
    /// </summary>
    public static class GlobalNamespace
    {
    }
}

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    /// <summary>
    /// 命名空间 ThreadsManager 的占位类型
    /// </summary>
    public static class ThreadsManagerNamespace
    {
    }
}

namespace Com.Zenvalor.Phoebe.PhoebeGlobal.FileManager
{
    /// <summary>
    /// 命名空间 PhoebeGlobal.FileManager 的占位类型
    /// </summary>
    public static class PhoebeGlobalFileManagerNamespace
    {
    }
}

namespace Com.Zenvalor.FileManager
{
    /// <summary>
    /// 命名空间 Com.Zenvalor.FileManager 的占位类型
    /// </summary>
    public static class ZenvalorFileManagerNamespace
    {
    }
}
