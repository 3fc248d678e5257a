using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LordaTix.Service
{
    /// <summary>
    /// 本地网卡：网关查询，通过 netsh 禁用与启用
    /// </summary>
    public static class NetworkAdapterService
    {
        // 网关对应的网卡名称，网卡禁用后不再显示网关
        private static readonly Dictionary<string, string> _adapters = new Dictionary<string, string>();

        /// <summary>
        /// 当前使用网卡的 IPv4 网关
        /// </summary>
        public static string GetGateway()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up) continue;

                IPAddress gateway = adapter.GetIPProperties().GatewayAddresses
                    .Select(p => p.Address)
                    .FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork && !p.Equals(IPAddress.Any));
                if (gateway == null) continue;

                _adapters[gateway.ToString()] = adapter.Name;
                return gateway.ToString();
            }
            return string.Empty;
        }

        public static void DisableNetworkInterface(string gateway)
        {
            SetAdapter(gateway, "disabled");
        }

        public static void EnableNetworkInterface(string gateway)
        {
            SetAdapter(gateway, "enabled");
        }

        private static void SetAdapter(string gateway, string state)
        {
            if (!_adapters.TryGetValue(gateway, out string name)) return;

            using Process process = Process.Start(new ProcessStartInfo("netsh", $"interface set interface name=\"{name}\" admin={state}")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            });
            process?.WaitForExit();
        }
    }
}
