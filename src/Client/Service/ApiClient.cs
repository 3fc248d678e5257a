using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LordaTix.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LordaTix.Service
{
    /// <summary>
    /// 服务商接口的请求，地址取自 AppConfig.ApiUrl
    /// </summary>
    internal static class ApiClient
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public static Task<T> GetAsync<T>(string path)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, Url(path)));
        }

        public static Task<T> PostAsync<T>(string path, object body)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Post, Url(path))
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            });
        }

        private static Uri Url(string path)
        {
            return new Uri(new Uri(AppConfig.Instance.ApiUrl), path);
        }

        private static async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            using HttpResponseMessage response = await _client.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // 服务器的拒绝信息
                throw new Exception(JObject.Parse(content).Value<string>("msg"));
            }
            return JsonConvert.DeserializeObject<T>(content);
        }
    }
}
