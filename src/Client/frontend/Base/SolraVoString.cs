namespace LordaTix.Base;

/// <summary>
/// 密钥与左侧菜单页面索引
/// </summary>
public static class SolraVoString
{
    public const string encrypt_key3 = "LordaTix@key3";

    public const int left_menu_index = 0;
    public const int left_autonomy_index = 1;
    public const int left_setting_index = 2;
    public const int left_update_index = 3;
}
