/*
 * Round-trip checks for LYSimple's reversible encryption and character coding, and a digest check
 * for LYCrypto.MD5. IsSimple must tell text encrypted by LYSimple from any other text, and Decrypt
 * must throw LYSecurityException on text it does not accept.
 */
using System;
using System.Linq;
using System.Text;
using OpenApi.Security;
using Xunit;

namespace OpenApi.Tests
{
    public class SecurityTests
    {
        [Theory]
        [InlineData(LYSimpleType.Normal)]
        [InlineData(LYSimpleType.Aes)]
        public void SimpleEncryptsWithItsOwnKey(LYSimpleType type)
        {
            LYSimple simple = new LYSimple();
            string cipher = simple.Encrypt("你好, text", type);
            Assert.True(simple.IsSimple(cipher));
            Assert.Equal("你好, text", simple.Decrypt(cipher, type));
            // Decrypt succeeds without being told the type, for both types.
            Assert.Equal("你好, text", simple.Decrypt(cipher));
        }

        [Fact]
        public void SimpleEncryptsWithCallersKey()
        {
            LYSimple simple = new LYSimple();
            string key = LYSimple.CreateKey(16);
            // Four keys in a row are not all equal, so keys are not fixed. The length stays within
            // 1 to 16.
            Assert.NotEqual(1, Enumerable.Range(0, 4).Select(i => LYSimple.CreateKey(16)).Distinct().Count());
            Assert.InRange(key.Length, 1, 16);
            string cipher = simple.Encrypt("你好, text", key);
            Assert.Equal("你好, text", simple.Decrypt(cipher, key));
            // Decrypting with a different key does not give back the plaintext.
            Assert.NotEqual("你好, text", simple.Decrypt(simple.Encrypt("你好, text", "secret"), "other"));
        }

        [Fact]
        public void SimpleRefusesPlainText()
        {
            LYSimple simple = new LYSimple();
            string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("plain text"));
            Assert.False(simple.IsSimple(plain));
            Assert.False(simple.IsSimple("plain text"));
            // An encrypted empty string is not recognised as a cipher.
            Assert.False(simple.IsSimple(simple.Encrypt("")));
            Assert.Throws<LYSecurityException>(() => simple.Decrypt(plain));
            Assert.Throws<LYSecurityException>(() => simple.Decrypt("not a cipher!"));
        }

        [Fact]
        public void SimpleCodesReverse()
        {
            LYSimple simple = new LYSimple();
            Assert.Equal("BK Br Ah", simple.EncryptCode("Hi!"));
            Assert.Equal("Hi!", simple.DecryptCode("BK Br Ah"));
            // With a 16-symbol alphabet each character becomes its hex code, 'H' 0x48 and 'i'
            // 0x69, joined by spaces.
            Assert.Equal("48 69", simple.EncryptCode("Hi", "0123456789ABCDEF"));
            Assert.Equal("Hi", simple.DecryptCode("48 69", "0123456789ABCDEF"));
            // Non-ASCII text round-trips through the default alphabet.
            Assert.Equal("你好", simple.DecryptCode(simple.EncryptCode("你好")));
        }

        /// <summary>
        /// The number is a bit length: 64 keeps the first 16 hex digits of the digest, and 128
        /// keeps all 32.
        /// </summary>
        [Fact]
        public void CryptoMD5GivesDigest()
        {
            // md5("hello") = 5d41402abc4b2a76b9719d911017c592
            Assert.Equal("5d41402abc4b2a76", LYCrypto.MD5.Encrypt("hello", 64));
            Assert.Equal("5d41402abc4b2a76b9719d911017c592", LYCrypto.MD5.Encrypt("hello", 128));
        }
    }
}
