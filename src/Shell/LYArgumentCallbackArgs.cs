using System;

namespace OpenApi.Shell
{
    /// <summary>
    /// 命令行参数解析回调参数
    /// </summary>
    public class LYArgumentCallbackArgs : EventArgs
    {
    }
}
