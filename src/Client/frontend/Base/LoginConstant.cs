namespace LordaTix.Base;

/// <summary>
/// 拨号方式
/// </summary>
public static class LoginConstant
{
    public const string v3 = "PPTP";
    public const string v4 = "L2TP";
    public const string v5 = "SSTP";
    public const string v6 = "IKEv2";
}
