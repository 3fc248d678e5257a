using System.Collections.Generic;
using System.Threading.Tasks;
using LordaTix.Models;

namespace LordaTix.Service
{
    /// <summary>
    /// 节点列表接口
    /// </summary>
    public static class GetNodes
    {
        public static Task<List<NodeInfo>> GetNodesAsync()
        {
            return ApiClient.GetAsync<List<NodeInfo>>("nodes");
        }
    }
}
