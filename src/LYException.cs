/*
 * Exception whose ErrorCode is derived from its message, plus static factories that build messages
 * for common argument and type errors.
 */
using System;
using System.Text;

namespace OpenApi
{
    /// <summary>
    /// 自定义异常类
    /// </summary>
    public class LYException : Exception
    {
        /// <summary>
        /// 异常编码(msg md5 转 byte[] 再转 ulong)
        /// </summary>
        public UInt64 ErrorCode { get; private set; }

        public LYException(string message)
            : base(message)
        {
            // The code depends only on the text, so equal messages always yield equal codes.
            this.ErrorCode = this._CreateErrorCode(message);
        }

        /// <summary>
        /// 生成错误编码
        /// </summary>
        /// <param name="message"></param>
        private UInt64 _CreateErrorCode(string message)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

            // Hashes the UTF-8 bytes with MD5 and reads the first 8 of the 16 hash bytes as an
            // unsigned 64-bit integer in the machine's byte order.
            return BitConverter.ToUInt64(md5.ComputeHash(Encoding.UTF8.GetBytes(message)), 0);
        }

        public static LYException IsNotBaseType(Type type)
        {
            return new LYException(string.Format("{0} 不是基本类型！", type.Name));
        }

        public static LYException IsNotNumberType(Type type)
        {
            return new LYException(string.Format("{0} 不是数字类型！", type.Name));
        }

        public static LYException IsNotEnumType(Type type)
        {
            return new LYException(string.Format("{0} 不是枚举类型！", type.Name));
        }

        public static LYException ArgumentNullException(string argument)
        {
            // The argument name goes into the message, so each name gets its own code.
            return new LYException(string.Format("参数{0}为空！", argument));
        }
    }
}
