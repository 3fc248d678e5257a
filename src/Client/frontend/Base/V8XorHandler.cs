namespace LordaTix.Base;

/// <summary>
/// 动态视图密码框的处理器（App 传入），密码以明文存放在 loginModel 中
/// </summary>
public class V8XorHandler
{
}
