namespace LordaTix.Models
{
    /// <summary>
    /// 节点信息
    /// </summary>
    public class NodeInfo
    {
        public string Name { get; set; }
        public string ename { get; set; }
        public string province { get; set; }
        public int hybrid { get; set; }
        public int online { get; set; }
        /// <summary>
        /// 分组内的真实节点（ename）
        /// </summary>
        public string[] subs { get; set; }
        public string ip { get; set; }
        public string Host { get; set; }
        public string SstpHost { get; set; }

        public bool Checked { get; set; }
        public int Index { get; set; }
        public int Sn { get; set; }
    }
}
