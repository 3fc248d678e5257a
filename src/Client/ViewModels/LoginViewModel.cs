using LordaTix.Models;
using LordaTix.Base;
using System.Windows;
using LordaTix.Service;
using LordaTix.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;

namespace LordaTix.ViewModels
{
    internal class LoginViewModel
    {
        private const string SafebookFileName = "safebook-file-placeholder";
        private const string SafebookUrl = "https://docs.example/safebook";

        public LoginModel loginModel { get; set; } = new LoginModel();
        private readonly IMessageService _messageService;

        public LoginViewModel(IMessageService messageService)
        {
            _messageService = messageService;
            loginModel.LoginBtnCommand = new CommandBase(async () => await LoginBtnCommand());
            loginModel.CloseBtnCommand = new CommandBase(() => Application.Current.Shutdown());
            loginModel.SafebookCommand = new CommandBase(() => OpenSafebook());
            LoadRememberedLogin();
        }

        private void LoadRememberedLogin()
        {
            try
            {
                string content = File.ReadAllText(AppConfig.Instance.loginInfoPath);
                EncryptUtils util = new EncryptUtils();
                content = util.cpass_decode(util.cpass_decode(content, SolraVoString.encrypt_key3), SolraVoString.encrypt_key3);
                string[] data = content.Split(',', 2);
                if (data.Length == 2)
                {
                    loginModel.Username = data[0];
                    loginModel.Password = data[1];
                    loginModel.RememberMe = true;
                    if (!string.IsNullOrEmpty(data[0]) && !string.IsNullOrEmpty(data[1]))
                    {
                        loginModel.Safebook = true;
                    }
                }
            }
            catch
            {
                // 忽略错误
            }
        }

        public async Task LoginBtnCommand()
        {
            string username = loginModel.Username;
            string password = loginModel.Password;
            bool remember = loginModel.RememberMe;
            bool safebook = loginModel.Safebook;

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                MessageBox.Show("邮箱和密码不能为空！");
                return;
            }

            if (!safebook)
            {
                MessageBox.Show("请同意安全说明!");
                return;
            }

            try
            {
                await LoginAPI.LoginAsync(username, password);

                Directory.CreateDirectory(AppConfig.Instance.AppDataDir);
                EncryptUtils utils = new EncryptUtils();
                if (remember)
                {
                    File.WriteAllText(AppConfig.Instance.loginInfoPath, utils.cpass_encode(utils.cpass_encode(username + "," + password, SolraVoString.encrypt_key3), SolraVoString.encrypt_key3));
                }
                else
                {
                    File.WriteAllText(AppConfig.Instance.loginInfoPath, " ");
                }

                var mainWindow = new MainWindow();
                Application.Current.MainWindow = mainWindow;
                mainWindow.Show();

                foreach (Window window in Application.Current.Windows)
                {
                    if (window is LoginView)
                    {
                        window.Close();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "登录失败");
            }
        }

        public void OpenSafebook()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SafebookFileName);
                if (File.Exists(path))
                {
                    Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
                }
                else
                {
                    Process.Start(new ProcessStartInfo { FileName = SafebookUrl, UseShellExecute = true });
                }
            }
            catch
            {
            }
        }
    }
}
