namespace OpenApi.Shell
{
    /// <summary>
    /// 命令行程序，LYArgumentCallback 的发送者。
    /// </summary>
    public class LYConsole
    {
    }
}
