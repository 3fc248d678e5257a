namespace LordaTix.Models
{
    /// <summary>
    /// 登录用户信息
    /// </summary>
    public class UserInfo
    {
        public string user { get; set; }
        public string passwd { get; set; }
        public string product_name { get; set; }
        public int max_conn { get; set; }
        public string EndTime { get; set; }
    }
}
