using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LordaTix.Base;
using LordaTix.Service;
using Xunit;

namespace LordaTix.Tests
{
    /// <summary>
    /// 在本机空闲端口启动服务商接口替身，程序的接口地址指向它
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        private readonly HttpListener _listener;

        public ApiServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _listener = ApiServer.ApiServer.Start(port);
            AppConfig.Instance.ApiUrl = $"http://127.0.0.1:{port}/";
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public class ProviderApiTests : IClassFixture<ApiServerFixture>
    {
        [Fact]
        public async Task AcceptedLoginSetsCurrentUser()
        {
            await LoginAPI.LoginAsync("pro@lordatix.test", "pro456");

            Assert.Equal("pro@lordatix.test", LoginAPI.CurrentUser.user);
            Assert.Equal("pro456", LoginAPI.CurrentUser.passwd);
            Assert.Equal("专业版", LoginAPI.CurrentUser.product_name);
            Assert.Equal(5, LoginAPI.CurrentUser.max_conn);
            Assert.Equal("2099-06-30", LoginAPI.CurrentUser.EndTime);
        }

        [Fact]
        public async Task RefusedLoginThrowsTheServerMessage()
        {
            Exception ex = await Assert.ThrowsAsync<Exception>(() => LoginAPI.LoginAsync("old@lordatix.test", "old789"));

            Assert.Equal("账号已到期", ex.Message);
        }

        [Fact]
        public async Task NodesComeWithTheirFields()
        {
            var nodes = await GetNodes.GetNodesAsync();

            Assert.Equal(5, nodes.Count);
            var group = nodes.Find(p => p.ename == "gdgroup");
            Assert.Equal("广东-线路组", group.Name);
            Assert.Equal("广东", group.province);
            Assert.Equal(new[] { "sz01", "gz01" }, group.subs);
            Assert.Equal(0, nodes.Find(p => p.ename == "sz01").online);
            var hybrid = nodes.Find(p => p.hybrid == 1);
            Assert.Equal("hz01", hybrid.ename);
            Assert.Equal("203.0.113.21", hybrid.ip);
            Assert.Equal("hz01.vpn.lordatix.test", hybrid.Host);
            Assert.Equal("hz01-sstp.vpn.lordatix.test", hybrid.SstpHost);
        }

        [Fact]
        public async Task IpInfoNamesTheCallersAddress()
        {
            var info = await IPLocation.GetIpInfoAsync();

            Assert.Equal("127.0.0.1", info.ip);
            Assert.Equal("本机回环", info.name);
        }

        [Fact]
        public async Task UpdateGivesTheCurrentVersionAndItsAddress()
        {
            var update = await UpdateService.GetUpdateAsync();

            Assert.Equal(AppConfig.Instance.Version, update.use);
            Assert.Equal("https://download.lordatix.test/LordaTix-1.0.0.zip", update.url);
        }
    }
}
