using System.Threading.Tasks;
using LordaTix.Models;

namespace LordaTix.Service
{
    /// <summary>
    /// 当前 IP 及归属地接口
    /// </summary>
    public static class IPLocation
    {
        public static Task<IpInfo> GetIpInfoAsync()
        {
            return ApiClient.GetAsync<IpInfo>("ip");
        }
    }
}
