using System.Threading.Tasks;
using LordaTix.Models;

namespace LordaTix.Service
{
    /// <summary>
    /// 登录接口
    /// </summary>
    public static class LoginAPI
    {
        /// <summary>
        /// 当前登录的用户
        /// </summary>
        public static UserInfo CurrentUser { get; private set; }

        public static async Task LoginAsync(string user, string password)
        {
            CurrentUser = await ApiClient.PostAsync<UserInfo>("login", new { user, passwd = password });
        }
    }
}
