using System;
using System.Text;

namespace OpenApi.Security
{
    /// <summary>
    /// 提供库内使用的摘要与解密方法。
    /// </summary>
    public static class LYCrypto
    {
        /// <summary>
        /// 加密连接字符串使用的密钥。
        /// </summary>
        internal const string Key = "OpenApi.Data.LYConnection";

        public static class AES
        {
            /// <summary>
            /// 解密以 LYAes 和库内密钥加密的 Base64 文本。
            /// </summary>
            public static string Decrypt(string cipher)
            {
                byte[] data = new LYAes().Decrypt(Convert.FromBase64String(cipher), Encoding.UTF8.GetBytes(Key));
                return Encoding.UTF8.GetString(data);
            }
        }

        public static class MD5
        {
            /// <summary>
            /// 返回文本 UTF-8 字节的 MD5 摘要的前 bits 位，以小写十六进制表示（64 位为 16 个字符）。
            /// </summary>
            public static string Encrypt(string text, int bits)
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                    return hash.Copy(0, Math.Min(bits / 8, hash.Length)).ToHexString().ToLower();
                }
            }
        }
    }
}
