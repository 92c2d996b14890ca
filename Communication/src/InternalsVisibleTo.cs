using System.Runtime.CompilerServices;

// 启动程序调用内部类 LoginwithoutWindow (静默登录)
[assembly: InternalsVisibleTo("Phoebe")]
