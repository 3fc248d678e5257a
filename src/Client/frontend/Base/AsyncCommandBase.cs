using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LordaTix.Base;

/// <summary>
/// 由异步方法构成的命令
/// </summary>
public class AsyncCommandBase : ICommand
{
    private readonly Func<Task> _execute;
    private readonly Func<bool> _canExecute;

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public AsyncCommandBase(Func<Task> execute, Func<bool> canExecute)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

    public async void Execute(object parameter) => await _execute();
}
