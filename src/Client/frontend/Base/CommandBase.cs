using System;
using System.Windows.Input;

namespace LordaTix.Base;

/// <summary>
/// 由 Action 构成的命令
/// </summary>
public class CommandBase : ICommand
{
    /// <summary>
    /// 命令执行的委托
    /// </summary>
    public Action<object> DoExecute { get; set; }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public CommandBase(Action execute)
    {
        DoExecute = _ => execute();
    }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => DoExecute?.Invoke(parameter);
}
