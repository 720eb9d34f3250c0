/*
 * Offers two reversible encodings of strings. Encrypt and Decrypt produce Base64 text that starts
 * with a LYSimpleHeader. Calls that generate a random key embed it in the header and either XOR
 * the UTF-8 bytes with it or pass them to LYAes. The key-string overload leaves the key out, so
 * Decrypt must be given the same string. EncryptCode and DecryptCode instead write each character
 * as a base-N number over a code table, with groups separated by spaces. CreateKey builds random
 * key strings from a cryptographic generator.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace OpenApi.Security
{
    public class LYSimple
    {
        // 默认码表
        private readonly string _Code = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        #region 字符串加解密
        // 加密内容
        private string _EncryptCore(string content, LYSimpleHeader header)
        {
            Byte[] srcBuffer = Encoding.UTF8.GetBytes( content );
            Byte[] keyBuffer = header.Key;
            Byte[] desBuffer = new Byte[ srcBuffer.Length ];
            
            for ( int i = 0; i < srcBuffer.Length; i ++ )
            {
                // XOR with the key byte at index i modulo the key length, so a 3-byte key repeats
                // every 3 bytes. Applying the same XOR again restores the original byte.
                desBuffer[ i ] = (Byte)( srcBuffer[ i ] ^ keyBuffer[ i % keyBuffer.Length ] );
            }

            // The header comes first and the cipher bytes follow, and decoding reads the payload
            // from HeaderLength onward. The header must therefore describe the same key that was
            // used here.
            return Convert.ToBase64String( header.CreateHeader( LYSimpleType.Normal ).Union( new Byte[][] { desBuffer } ) );
        }

        // 加密内容
        private string _EncryptAES(string content, LYSimpleHeader header)
        {
            Byte[] srcBuffer = Encoding.UTF8.GetBytes( content );
            Byte[] keyBuffer = header.Key;

            LYAes aes = new LYAes();
            Byte[] desBuffer = aes.Encrypt( srcBuffer, keyBuffer );
            
            return Convert.ToBase64String( header.CreateHeader( LYSimpleType.Aes ).Union( new Byte[][] { desBuffer } ) );
        }

        // 解密密文
        private string _DecodeCore(string cryptograph, string cipherKey)
        {
            Byte[] cipherBin = new Byte[0];

            try
            {
                cipherBin = Convert.FromBase64String(cryptograph);
            }
            catch
            {
                // Any failure to decode the Base64 text becomes a LYSecurityException.
                throw new LYSecurityException( "解密失败！" );
            }

            // The header constructor throws when the first two bytes are not L and Y. A header
            // that names Aes reroutes to _DecodeAES, so Decrypt with Normal also opens AES output.
            LYSimpleHeader header = new LYSimpleHeader( cipherBin );
            if ( header.SimpleType == LYSimpleType.Aes )
            {
                return _DecodeAES( cryptograph, cipherKey );
            }

            // An embedded key takes precedence over cipherKey. cipherKey is used only for text
            // made by the key-string Encrypt overload, whose header carries no key.
            Byte[] keyBuffer = header.IncludeKey ? header.Key : Encoding.UTF8.GetBytes( cipherKey );
            int headerLength = header.HeaderLength;
            Byte[] desBuffer = new Byte[cipherBin.Length - headerLength];

            for (int i = 0; i < desBuffer.Length; i++)
            {
                desBuffer[i] = (Byte)(cipherBin[headerLength + i] ^ keyBuffer[i % keyBuffer.Length]);
            }

            return Encoding.UTF8.GetString(desBuffer);
        }

        // 解密密文
        private string _DecodeAES(string cryptograph, string cipherKey)
        {
            Byte[] cipherBin = new Byte[0];

            try
            {
                cipherBin = Convert.FromBase64String(cryptograph);
            }
            catch
            {
                throw new LYSecurityException("解密失败！");
            }

            // The header is parsed again from the same bytes, because _DecodeCore passes only the
            // Base64 text when it reroutes here.
            LYSimpleHeader header = new LYSimpleHeader(cipherBin);

            Byte[] keyBuffer = header.IncludeKey ? header.Key : Encoding.UTF8.GetBytes(cipherKey);
            int headerLength = header.HeaderLength;
            Byte[] desBuffer = cipherBin.Copy(headerLength);

            LYAes aes = new LYAes();
            Byte[] srcBuffer = aes.Decrypt( desBuffer, keyBuffer );

            return Encoding.UTF8.GetString( srcBuffer );
        }

        /// <summary>
        /// 判断是否简易加密
        /// </summary>
        public bool IsSimple(string cipher)
        {
            Byte[] bin = new Byte[0];

            try
            {
                // Checks only the Base64 form and the two marker bytes, without parsing the rest
                // of the header; text that is not Base64 returns false instead of throwing.
                bin = Convert.FromBase64String(cipher);
            }
            catch (FormatException)
            {
                return false;
            }

            return bin.Length > 1
                && bin[0] == (byte)'L'
                && bin[1] == (byte)'Y';
        }
        
        /// <summary>
        /// 加密内容
        /// </summary>
        /// <param name="content">加密内容</param>
        /// <param name="simpleType">加密方式</param>
        public string Encrypt(string content, LYSimpleType simpleType)
        {
            // Empty content gives empty text with no header, and Decrypt maps empty input back to
            // empty.
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }

            Random r = new Random();
            // The upper bound of Next is exclusive, so each call draws a fresh key of 8 to 31
            // characters. The key is embedded in the header, so Decrypt needs no key; a type other
            // than Normal or Aes leaves cipher empty.
            int length = r.Next(8, 32);
            LYSimpleHeader simpleHeader = new LYSimpleHeader( r, length );

            string cipher = string.Empty;

            // 判断加密标记
            switch ( simpleType )
            {
            case LYSimpleType.Normal:
                cipher = _EncryptCore( content, simpleHeader );
                break;
            case LYSimpleType.Aes:
                cipher = _EncryptAES( content, simpleHeader );
                break;
            }
            
            return cipher;
        }

        /// <summary>
        /// 加密内容
        /// </summary>
        public string Encrypt(string content)
        {
            return Encrypt(content, LYSimpleType.Normal);
        }

        /// <summary>
        /// 加密内容
        /// </summary>
        /// <param name="content">加密内容</param>
        /// <param name="key">加密密钥</param>
        public string Encrypt(string content, string key)
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }

            // The key string's UTF-8 bytes are used directly and are not written to the output, so
            // Decrypt(cryptograph, key) must receive the same string.
            byte[] bKey = Encoding.UTF8.GetBytes( key );
            
            LYSimpleHeader simpleHeader = new LYSimpleHeader();
            simpleHeader.SetKey( bKey );

            return _EncryptCore(content, simpleHeader );
        }
        
        /// <summary>
        /// 解密密文
        /// </summary>
        /// <param name="cryptograph">密文</param>
        /// <param name="simpleType">解密方式</param>
        /// <returns>解密后的内容</returns>
        public string Decrypt(string cryptograph, LYSimpleType simpleType)
        {
            if (string.IsNullOrEmpty(cryptograph))
            {
                return string.Empty;
            }

            string source = string.Empty;
            
            // 判断解密标记
            switch ( simpleType )
            {
            case LYSimpleType.Normal:
                source = _DecodeCore( cryptograph, string.Empty );
                break;
            case LYSimpleType.Aes:
                // Aes goes straight to _DecodeAES without checking the type stored in the header.
                source = _DecodeAES( cryptograph, string.Empty );
                break;
            }

            return source;
        }
        
        /// <summary>
        /// 解密密文
        /// </summary>
        /// <param name="cryptograph">密文</param>
        /// <returns>解密后的内容</returns>
        public string Decrypt(string cryptograph)
        {
            return Decrypt(cryptograph, LYSimpleType.Normal);
        }

        /// <summary>
        /// 解密密文
        /// </summary>
        /// <param name="cryptograph">密文</param>
        /// <param name="key">解密密钥</param>
        /// <returns>解密后的内容</returns>
        public string Decrypt(string cryptograph, string key)
        {
            if (string.IsNullOrEmpty(cryptograph))
            {
                return string.Empty;
            }

            // key is consulted only when the header carries no embedded key.
            return _DecodeCore(cryptograph, key);
        }

        #endregion


        // 编码内容
        public string EncryptCode(string content, string code)
        {
            if (string.IsNullOrEmpty(content))
                return string.Empty;

            if ( string.IsNullOrEmpty( code ))
            {
                code = _Code;
            }

            List<string> list = new List<string>();
            // Each character is written as its code point in base length, most significant digit
            // first. With the default table of 62 letters and digits, 'A' is 65, which gives yu 1
            // and xia 3 and so "BD". A code point of 20013 gives xia 49 and yu 322. The loop then
            // takes 322 % 62 = 12 as a middle digit and lowers yu to 5, so the output is code[5],
            // code[12], code[49].
            int length = code.Length;

            for ( int i = 0; i < content.Length; i ++  )
            {
                char v = content[i];

                int yu  = v / length;
                int xia = v % length;
                string mid = string.Empty;

                // 高位超出码表时继续进位，DecryptCode 逐位读回
                for ( ; yu >= length; yu /= length )
                {
                    mid = code.Substring( yu % length, 1 ) + mid;
                }

                list.Add( string.Format("{0}{1}{2}", code.Substring(yu, 1), mid, code.Substring( xia, 1) ));
            }

            // Groups are joined with spaces, and DecryptCode splits on spaces, so the code table
            // must not contain a space.
            return list.Join(" ");
        }
        public string EncryptCode(string content)
        {
            return EncryptCode(content, null);
        }

        // 解密内容
        public string DecryptCode(string cryptograph, string code)
        {
            if (string.IsNullOrEmpty(cryptograph))
                return string.Empty;

            if ( string.IsNullOrEmpty( code ))
            {
                code = _Code;
            }

            List<string> list = new List<string>();
            string[] parts = cryptograph.Split(new char[] { ' '} );
            for (int i = 0; i < parts.Length; i++)
            {
                // Reads each group as base-N digits from the left: "BD" gives 1 * 62 + 3 = 65,
                // which is 'A'. A character missing from the table yields IndexOf -1 and a
                // different value, so decoding must use the same table as encoding.
                int v = code.IndexOf(parts[i][0]);
                for (int j = 1; j < parts[i].Length; j++)
                {
                    v = v * code.Length + code.IndexOf(parts[i][j]);
                }

                list.Add(new string((char)v, 1));
            }

            return list.Join();
        }
        public string DecryptCode(string cryptograph)
        {
            return DecryptCode(cryptograph, null);
        }


        // 创建密钥
        public static string CreateKey(int length)
        {
            // 随机秘钥长度
            Random lengthRandom = new _CryptoRandom();
            // Next(n) returns 0 to n - 1, so the key has 1 to length characters, capped at 32. For
            // example, length 10 gives 1 to 10, length 50 gives 1 to 32, and length 0 gives
            // exactly 1.
            int keyNumber = lengthRandom.Next(length > 32 ? 32 : length) + 1;
            Random keyRandom = new _CryptoRandom();
            return keyRandom.NextSymbol( keyNumber );
        }

        // 以密码学随机数生成器为源的随机数
        private class _CryptoRandom : Random
        {
            private readonly RandomNumberGenerator _Rng = RandomNumberGenerator.Create();

            /// <summary>
            /// An unsigned 32-bit value divided by 2^32 falls in [0, 1), the range Random expects
            /// from Sample. Overriding Sample makes bounded Next calls and NextDouble draw from
            /// RandomNumberGenerator.
            /// </summary>
            protected override double Sample()
            {
                Byte[] buffer = new Byte[4];
                _Rng.GetBytes( buffer );

                return BitConverter.ToUInt32( buffer, 0 ) / 4294967296.0;
            }
        }
    }
}
