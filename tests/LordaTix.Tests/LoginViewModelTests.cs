using System;
using System.IO;
using LordaTix.Base;
using LordaTix.Service;
using LordaTix.ViewModels;
using Xunit;

namespace LordaTix.Tests
{
    public class LoginViewModelTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public LoginViewModelTests()
        {
            AppConfig.Instance.AppDataDir = _dir;
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void RememberedLoginFillsTheForm()
        {
            EncryptUtils utils = new EncryptUtils();
            File.WriteAllText(AppConfig.Instance.loginInfoPath,
                utils.cpass_encode(utils.cpass_encode("张三@mail.com,密码,pass", SolraVoString.encrypt_key3), SolraVoString.encrypt_key3));

            var model = new LoginViewModel(new MessageService()).loginModel;

            Assert.Equal("张三@mail.com", model.Username);
            Assert.Equal("密码,pass", model.Password);
            Assert.True(model.RememberMe);
            Assert.True(model.Safebook);
        }

        [Fact]
        public void BlankLoginFileFillsNothing()
        {
            File.WriteAllText(AppConfig.Instance.loginInfoPath, " ");

            var model = new LoginViewModel(new MessageService()).loginModel;

            Assert.Null(model.Username);
            Assert.Null(model.Password);
            Assert.False(model.RememberMe);
            Assert.False(model.Safebook);
        }
    }
}
