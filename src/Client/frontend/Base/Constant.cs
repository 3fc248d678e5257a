namespace LordaTix.Base;

/// <summary>
/// 提示文字
/// </summary>
public static class Constant
{
    public const string Tips = "添加节点前请先断开网络连接！";
}
