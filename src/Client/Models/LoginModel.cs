using LordaTix.Base;

namespace LordaTix.Models
{
    /// <summary>
    /// 登录窗口数据
    /// </summary>
    public class LoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        /// <summary>
        /// 是否同意安全说明
        /// </summary>
        public bool Safebook { get; set; }

        public CommandBase LoginBtnCommand { get; set; }
        public CommandBase CloseBtnCommand { get; set; }
        /// <summary>
        /// 打开安全说明命令
        /// </summary>
        public CommandBase SafebookCommand { get; set; }
    }
}
