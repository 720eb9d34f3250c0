namespace OpenApi.Threading
{
    /// <summary>
    /// 任务池，LYTaskPoolCompletedEventHandler 的发送者。
    /// </summary>
    public class LYTaskPool
    {
    }
}
