/*
 * Adds string helpers: regex replace and match wrappers, a Chinese-character test, JSON-style
 * escaping, capitalisation and fixed-length splitting. Every Match overload funnels into the one
 * taking options, which returns the first match's text and copies out its group values.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace OpenApi
{
    /// <summary>
    /// 提供字符串的类型扩展方法。
    /// </summary>
    public static class LYStringExtension
    {
        #region Regex
        /// <summary>
        /// 替换与正则表达式匹配的所有文本。
        /// </summary>
        public static string RegexReplace(this string s, string pattern, string replacement) { return Regex.Replace(s, pattern, replacement); }

        /// <summary>
        /// 返回正则表达式的第一个匹配项，没有匹配时返回 string.Empty；groups 为该匹配项的各组的值。
        /// </summary>
        public static string Match(this string s, string pattern, RegexOptions options, out string[] groups)
        {
            Match match = Regex.Match(s, pattern, options);
            // Group values are copied even when the match fails, in which case each copied value
            // is an empty string.
            groups = new string[match.Groups.Count];
            for (int i = 0; i < groups.Length; ++i)
                groups[i] = match.Groups[i].Value;
            return match.Success ? match.Value : string.Empty;
        }
        public static string Match(this string s, string pattern, out string[] groups) { return Match(s, pattern, RegexOptions.None, out groups); }
        public static string Match(this string s, string pattern)
        {
            string[] groups;
            return Match(s, pattern, RegexOptions.None, out groups);
        }
        #endregion

        #region Text
        /// <summary>
        /// 判定字符串是否包含中文字符（CJK 统一汉字）。
        /// </summary>
        public static bool IsIncludeChinese(this string s) { return Regex.IsMatch(s, "[\u4e00-\u9fa5]"); }

        /// <summary>
        /// 转义字符串，使其可以放在 JSON 的双引号之间。
        /// </summary>
        public static string WebEscape(this string s)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': result.Append("\\\""); break;
                    case '\\': result.Append("\\\\"); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            result.AppendFormat("\\u{0:x4}", (int)c);
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// 首字母大写，其余字母小写，例如 "png" 返回 "Png"。
        /// </summary>
        public static string Capitalize(this string s)
        {
            // Null and empty input are returned unchanged, so Substring is never called on them.
            if (string.IsNullOrEmpty(s)) return s;
            // ToUpper and ToLower use the current culture.
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }

        /// <summary>
        /// 按指定长度拆分字符串，最后一段可以较短，例如 "RRGGBB" 按 2 拆分为 "RR"、"GG"、"BB"。
        /// </summary>
        public static string[] Split(this string s, int length)
        {
            // Ceiling division: a length of 6 split by 4 gives 2 pieces, "RRGG" and "BB". An empty
            // string gives none, and a length of 0 throws DivideByZeroException.
            string[] results = new string[(s.Length + length - 1) / length];
            for (int i = 0; i < results.Length; ++i)
                results[i] = s.Substring(i * length, Math.Min(length, s.Length - i * length));
            return results;
        }
        #endregion
    }
}
