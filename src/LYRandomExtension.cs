/*
 * Extends Random to build strings of a requested length, with each character drawn uniformly and
 * independently from a fixed set: digits and letters, or every printable ASCII character except
 * space.
 */
using System;
using System.Text;

namespace OpenApi
{
    /// <summary>
    /// 提供随机数的扩展方法。
    /// </summary>
    public static class LYRandomExtension
    {
        private const string _Alphanumeric = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// 返回指定长度的随机数字和字母。
        /// </summary>
        public static string NextAlphanumeric(this Random random, int length) { return _Next(random, length, _Alphanumeric); }

        /// <summary>
        /// 返回指定长度的随机可见 ASCII 字符（不含空格）。
        /// </summary>
        public static string NextSymbol(this Random random, int length)
        {
            StringBuilder chars = new StringBuilder();
            // '!' through '~' spans 94 characters; the set is rebuilt on every call.
            for (char c = '!'; c <= '~'; ++c)
                chars.Append(c);
            return _Next(random, length, chars.ToString());
        }

        private static string _Next(Random random, int length, string chars)
        {
            StringBuilder result = new StringBuilder(length);
            // A length of 0 yields an empty string, and a negative length throws from the
            // StringBuilder capacity.
            for (int i = 0; i < length; ++i)
                result.Append(chars[random.Next(chars.Length)]);
            return result.ToString();
        }
    }
}
