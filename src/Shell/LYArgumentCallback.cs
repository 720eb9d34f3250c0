namespace OpenApi.Shell
{
    /// <summary>
    /// 表示命令行参数解析回调
    /// </summary>
    /// <param name="sender">LYConsole</param>
    /// <param name="e">参数</param>
    public delegate void LYArgumentCallback(LYConsole sender, LYArgumentCallbackArgs e);
}
