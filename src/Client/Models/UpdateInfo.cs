namespace LordaTix.Models
{
    /// <summary>
    /// 版本更新信息
    /// </summary>
    public class UpdateInfo
    {
        public string use { get; set; }
        public string url { get; set; }
    }
}
