namespace LordaTix.Models
{
    /// <summary>
    /// IP 地址及归属地
    /// </summary>
    public class IpInfo
    {
        public string ip { get; set; }
        public string name { get; set; }
    }
}
