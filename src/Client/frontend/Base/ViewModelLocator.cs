using LordaTix.Service;
using LordaTix.ViewModels;

namespace LordaTix.Base;

/// <summary>
/// 按视图名称创建视图模型
/// </summary>
public static class ViewModelLocator
{
    public static object GetViewModel(string name)
    {
        IMessageService messageService = ServiceLocator.Get<IMessageService>();
        return name switch
        {
            "LoginView" => new LoginViewModel(messageService),
            ViewType.MainWindowView => new MainWindowViewModel(messageService),
            _ => null
        };
    }
}
