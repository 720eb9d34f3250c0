namespace OpenApi.Threading
{
    /// <summary>
    /// 任务，LYTaskExceptionEventHandler 的发送者。
    /// </summary>
    public class LYTask
    {
    }
}
