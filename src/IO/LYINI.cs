using System;
using System.IO;

namespace OpenApi.IO
{
    /// <summary>
    /// INI配置文件
    /// </summary>
    public class LYINI
    {
        private string _FileName;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">INI文件路径</param>
        public LYINI(string fileName)
        {
            _FileName = fileName;
        }

        /// <summary>
        /// 读取节中键的值，节或键不存在时返回空字符串
        /// </summary>
        /// <param name="section">节名</param>
        /// <param name="key">键名</param>
        /// <returns></returns>
        public string Read(string section, string key)
        {
            string current = null;
            foreach (string text in File.ReadAllLines(_FileName))
            {
                string line = text.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equal = line.IndexOf('=');
                // Section and key names are matched without regard to case, as Windows does.
                if (equal > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equal).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equal + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
