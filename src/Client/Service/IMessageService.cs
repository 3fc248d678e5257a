namespace LordaTix.Service
{
    /// <summary>
    /// 消息框服务
    /// </summary>
    public interface IMessageService
    {
    }
}
