using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LordaTix.ViewModels;

namespace LordaTix.Base;

/// <summary>
/// 动态登录视图中的密码框与 loginModel.Password 同步
/// </summary>
public static class PasswordBoxBinding
{
    public static void HandleDynamicPasswordBoxes(FrameworkElement view, object viewModel, V8XorHandler handler)
    {
        if (viewModel is not LoginViewModel loginViewModel)
        {
            return;
        }

        foreach (PasswordBox passwordBox in FindPasswordBoxes(view))
        {
            if (!string.IsNullOrEmpty(loginViewModel.loginModel.Password))
                passwordBox.Password = loginViewModel.loginModel.Password;

            passwordBox.PasswordChanged += (s, e) => loginViewModel.loginModel.Password = passwordBox.Password;
        }
    }

    private static IEnumerable<PasswordBox> FindPasswordBoxes(DependencyObject parent)
    {
        foreach (object child in LogicalTreeHelper.GetChildren(parent))
        {
            if (child is PasswordBox passwordBox)
            {
                yield return passwordBox;
            }
            else if (child is DependencyObject element)
            {
                foreach (PasswordBox inner in FindPasswordBoxes(element))
                {
                    yield return inner;
                }
            }
        }
    }
}
