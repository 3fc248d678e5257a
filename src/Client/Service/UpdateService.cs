using System.Threading.Tasks;
using LordaTix.Models;

namespace LordaTix.Service
{
    /// <summary>
    /// 版本更新接口
    /// </summary>
    public static class UpdateService
    {
        public static Task<UpdateInfo> GetUpdateAsync()
        {
            return ApiClient.GetAsync<UpdateInfo>("update");
        }
    }
}
