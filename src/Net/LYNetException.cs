/*
 * Exception type for network operations, passing only a message to the base.
 */
namespace OpenApi.Net
{
    /// <summary>
    /// 网络操作异常类
    /// </summary>
    public class LYNetException : LYException
    {
        public LYNetException(string message)
            : base(message)
        { }
    }
}
