// 替身：DotRas 库（Windows 远程访问服务 RAS 的 .NET 封装）的 RasCollection，本仓库只含程序调用到的成员。
using System.Collections.ObjectModel;

namespace DotRas.Design
{
    /// <summary>
    /// Base class of the DotRas collections.
    /// </summary>
    public abstract class RasCollection<TObject> : Collection<TObject>
    {
    }
}
