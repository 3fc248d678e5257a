/*
 * Builds the login window around a view model fetched by name, first trying a dynamic loader and
 * falling back to the compiled XAML only if that fails. In the fallback the password box is synced
 * by hand with the view model's login model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LordaTix.Base;
using LordaTix.ViewModels;

namespace LordaTix.Views
{
    public partial class LoginView : Window
    {
        public LoginView()
        {

            // 创建 ViewModel
            LoginViewModel viewModel = ViewModelLocator.GetViewModel("LoginView") as LoginViewModel;

            // —— 第一步：尝试 JSON 动态加载 ——
            if (DynamicViewLoader.TryLoadView(this, "LoginView", viewModel))
            {
                // After a successful dynamic load the window becomes borderless, transparent and
                // centred, and the constructor returns without running InitializeComponent.
                AllowsTransparency = true;
                Background = Brushes.Transparent;
                WindowStyle = WindowStyle.None;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;

                return;
            }

            // —— 第二步：回退 XAML 原生方式 ——
            InitializeComponent();
            DataContext = viewModel;

            if (FindName("LoginPasswordBox") is PasswordBox passwordBox)
            {
                if (!string.IsNullOrEmpty(viewModel?.loginModel?.Password))
                    passwordBox.Password = viewModel.loginModel.Password;

                // PasswordBox.Password is not a dependency property, so it cannot be bound; this
                // handler copies each edit back into the model.
                passwordBox.PasswordChanged += (s, e) =>
                {
                    if (viewModel != null)
                        viewModel.loginModel.Password = passwordBox.Password;
                };
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is only minimized, so it stays open with its state intact.
            WindowState = WindowState.Minimized;
        }
    }
}
