using System;

namespace OpenApi.Threading
{
    /// <summary>
    /// 任务异常事件参数
    /// </summary>
    public class LYTaskExceptionEventArgs : EventArgs
    {
    }
}
