namespace LordaTix.Base;

/// <summary>
/// 视图名称
/// </summary>
public static class ViewType
{
    public const string MainWindowView = "MainWindow";
}
