/*
 * Builds and reads the prefix written before LYSimple cipher text. The layout is two marker bytes
 * L and Y, then a flag byte whose top bit says whether a key is embedded and whose lower seven
 * bits hold the LYSimpleType. Next comes a byte holding 255 minus the key length, then the key
 * itself, chained with XOR. LYSimple writes the prefix with CreateHeader, reads it back through
 * the byte-array constructor, and uses HeaderLength to find where the payload starts.
 */
using System;
using System.Text;

namespace OpenApi.Security
{
    internal class LYSimpleHeader
    {
        public Byte[] Sign
        {
            get;
            private set;
        }
        
        public bool IncludeKey
        {
            get;
            private set;
        }

        public int Length
        {
            get;
            private set;
        }

        public Byte[] Key
        {
            get;
            private set;
        }

        public LYSimpleType SimpleType
        {
            get;
            private set;
        }

        public int HeaderLength
        {
            get
            {
                // Four fixed bytes plus the embedded key: a 20-byte key gives 24, and a header
                // without a key gives 4.
                return ( 4 + this.Length );
            }
        }
        
        public LYSimpleHeader()
        {
            this.Sign = new Byte[2] { (byte)'L', (byte)'Y' };
            this.IncludeKey = false;
            this.Length = 0;
            this.Key = new Byte[0];
        }

        public LYSimpleHeader(Random r, int length) 
            : this()
        {
            // Marks the freshly generated key of length symbols for embedding, so CreateHeader
            // writes it out.
            this.IncludeKey = true;
            this.Length = length;

            this.Key = this.CreateKey(r, length);
        }

        public LYSimpleHeader(Byte[] encryptBuffer)
            : this()
        {
            this._ReadHeader( encryptBuffer );
        }

        // 加密密钥
        private Byte[] _EncryptKey()
        {
            // Each byte becomes itself XOR its successor, and the last byte stays as it is: the
            // key 41 42 43 (hex) becomes 03 01 43.
            Byte[] buffer = new Byte[this.Length];

            for ( int i = 0; i < this.Length; i ++ )
            {
                if ( i == this.Length - 1 )
                {
                    buffer[i] = this.Key[i];
                }
                else
                {
                    buffer[i] = (byte)( this.Key[i] ^ this.Key[i + 1] );
                }
            }
            
            return buffer;
        }

        // 解密密钥
        private Byte[] _DecrypKey(Byte[] key)
        {
            Byte[] buffer = new Byte[key.Length];

            // Works back from the unchanged last byte: 43, then 43 ^ 01 = 42, then 42 ^ 03 = 41,
            // which restores the key. The loop must run from the end because each byte needs the
            // next one already restored.
            for ( int i = key.Length - 1; i >= 0;  i -- )
            {
                buffer[i] = ( i == key.Length - 1 ? key[i] : (byte)( buffer[i + 1] ^ key[i]) );
            }

            return buffer;
        }

        // 读取头部
        private void _ReadHeader(Byte[] encryptBuffer)
        {
           // Bytes 0 to 3 are read without a length check, so the buffer must hold at least the
           // four fixed bytes.
           this.Sign[0] = encryptBuffer[0];
           this.Sign[1] = encryptBuffer[1];
           if ( this.Sign[0] != 'L' || this.Sign[1] != 'Y' )
           {
               throw new LYSecurityException("密文没有采用LY加密方式！");
           }

           // The top bit flags an embedded key, and clearing it leaves the type number, which
           // mirrors (1 << 7) + type in CreateHeader.
           IncludeKey = (encryptBuffer[2] & ( 1 << 7 )) != 0;
           SimpleType = (LYSimpleType)(encryptBuffer[2] & ~( 1 << 7 ));

           if (this.IncludeKey)
           {
               // The length is stored as 255 minus itself, so a 20-byte key is written as 235;
               // without a key, Length stays 0 and HeaderLength is 4.
               this.Length = 255 - encryptBuffer[3];
               
               Byte[] eKey = new Byte[this.Length];
               for (int i = 0; i < this.Length; i++)
               {
                   eKey[i] = encryptBuffer[4 + i];
               }

               this.Key = this._DecrypKey(eKey);
           }
        }

        // 设置自定义密钥（不写入头部，解密时由调用者提供）
        public void SetKey(Byte[] key)
        {
            this.IncludeKey = false;
            // A Length of 0 keeps HeaderLength at 4 and stops CreateHeader from writing any key
            // bytes.
            Length = 0;
            this.Key = key;
        }

        // 创建头部数据
        public Byte[] CreateHeader(LYSimpleType simpleType)
        {
            Byte[] buffer = new Byte[this.HeaderLength];
            buffer[0] = this.Sign[0];
            buffer[1] = this.Sign[1];

            if (this.IncludeKey)
            {
                buffer[2] = (byte)( ( 1 << 7 ) + (int)simpleType );
                buffer[3] = (byte)(255 - this.Length);

                Byte[] encryptedKey = this._EncryptKey();
                for (int i = 0; i < this.Length; i++)
                {
                    buffer[4 + i] = encryptedKey[i];
                }
            }
            else
            {
                // Without a key, bytes 2 and 3 are zero, so no type is stored and reading the
                // header gives type value 0.
                buffer[2] = 0;
                buffer[3] = 0;
            }

            return buffer;
        }

        // 创建密钥
        public Byte[] CreateKey(Random r, int length)
        {
            string key = r.NextSymbol(length);

            return Encoding.UTF8.GetBytes(key);
        }
    }
}
