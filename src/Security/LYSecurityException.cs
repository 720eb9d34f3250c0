/*
 * Exception type for encryption and decryption failures, passing only a message to the base.
 */
namespace OpenApi.Security
{
    /// <summary>
    /// 加密解密操作异常类
    /// </summary>
    public class LYSecurityException : LYException
    {
        public LYSecurityException(string message)
            : base(message)
        { }
    }
}
