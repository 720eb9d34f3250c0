/*
 * Encrypts and decrypts byte arrays with AES, deriving the key and IV from the supplied key bytes
 * on each call. _CreateAes sets the mode and padding and hashes the key, and _Transform pushes all
 * the data through a CryptoStream into memory.
 */
using System.IO;
using System.Security.Cryptography;

namespace OpenApi.Security
{
    /// <summary>
    /// AES 加解密（CBC，PKCS7 填充）。任意长度的密钥经 SHA256 导出 256 位密钥，经 MD5 导出初始向量。
    /// </summary>
    public class LYAes
    {
        /// <summary>
        /// 加密数据
        /// </summary>
        public byte[] Encrypt(byte[] data, byte[] key)
        {
            using (Aes aes = _CreateAes(key))
                return _Transform(aes.CreateEncryptor(), data);
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        public byte[] Decrypt(byte[] data, byte[] key)
        {
            using (Aes aes = _CreateAes(key))
                return _Transform(aes.CreateDecryptor(), data);
        }

        private static Aes _CreateAes(byte[] key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(key);
            using (MD5 md5 = MD5.Create())
                aes.IV = md5.ComputeHash(key);
            return aes;
        }

        private static byte[] _Transform(ICryptoTransform transform, byte[] data)
        {
            using (transform)
            using (MemoryStream stream = new MemoryStream())
            {
                // Disposing the CryptoStream flushes the final padded block before ToArray reads
                // the stream.
                using (CryptoStream crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    crypto.Write(data, 0, data.Length);
                return stream.ToArray();
            }
        }
    }
}
