// 替身：服务商的接口服务器。回答 LordaTix 的 LoginAPI、GetNodes、IPLocation 与 UpdateService 的请求，
// 答案取自程序目录下 data/ 中的数据文件；只监听 127.0.0.1。
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace LordaTix.ApiServer
{
    public static class ApiServer
    {
        private static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");

        public static async Task Main(string[] args)
        {
            int port = args.Length > 0
                ? int.Parse(args[0])
                : new Uri((string)ReadJson(Path.Combine(AppContext.BaseDirectory, "appconfig.json"))["ApiUrl"]).Port;
            using HttpListener listener = Start(port);
            Console.WriteLine($"服务商接口替身已启动：http://127.0.0.1:{port}/");
            await Task.Delay(Timeout.Infinite);
        }

        /// <summary>
        /// 在 127.0.0.1 的端口上开始回答请求
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    _ = Task.Run(() => Answer(context));
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            (int status, JsonNode body) = (request.HttpMethod, request.Url.AbsolutePath.Trim('/')) switch
            {
                ("POST", "login") => Login(JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd())),
                ("GET", "nodes") => (200, ReadData("nodes.json")),
                ("GET", "ip") => (200, IpInfo(request.RemoteEndPoint.Address)),
                ("GET", "update") => (200, ReadData("update.json")),
                _ => (404, Message("接口不存在"))
            };

            byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// 登录：用户存在、密码正确且未到期
        /// </summary>
        private static (int, JsonNode) Login(JsonNode form)
        {
            JsonNode user = ReadData("users.json").AsArray()
                .FirstOrDefault(p => (string)p["user"] == (string)form?["user"]);
            if (user == null)
            {
                return (401, Message("用户不存在"));
            }
            if ((string)user["passwd"] != (string)form["passwd"])
            {
                return (401, Message("密码错误"));
            }
            if (DateTime.Parse((string)user["EndTime"]) < DateTime.Today)
            {
                return (403, Message("账号已到期"));
            }
            return (200, user);
        }

        /// <summary>
        /// 请求来源的地址及其归属地
        /// </summary>
        private static JsonNode IpInfo(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            JsonNode range = ReadData("ipranges.json").AsArray()
                .FirstOrDefault(p => IPNetwork.Parse((string)p["range"]).Contains(address));
            return new JsonObject
            {
                ["ip"] = address.ToString(),
                ["name"] = (string)range?["name"] ?? "未知"
            };
        }

        private static JsonNode Message(string msg)
        {
            return new JsonObject { ["msg"] = msg };
        }

        private static JsonNode ReadData(string name)
        {
            return ReadJson(Path.Combine(DataDir, name));
        }

        private static JsonNode ReadJson(string path)
        {
            return JsonNode.Parse(File.ReadAllText(path));
        }
    }
}
