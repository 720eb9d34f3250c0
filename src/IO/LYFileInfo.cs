using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace OpenApi.IO
{
    /// <summary>
    /// 文件信息
    /// </summary>
    internal static class LYFileInfo
    {
        /// <summary>
        /// PE文件的扩展名
        /// </summary>
        private static readonly string[] _PEExtensions = { ".exe", ".dll", ".ocx", ".cpl", ".scr" };

        /// <summary>
        /// 返回文件的类型：文件夹、ICO、PE、扩展名(".txt"或"txt")或其它
        /// </summary>
        /// <param name="fileName">文件名、文件夹名或扩展名</param>
        /// <returns></returns>
        internal static LYFileType GetFileType(string fileName)
        {
            if (Directory.Exists(fileName)) return LYFileType.Folder;
            // Only a bare name with no path or inner dot is an extension; a path that can't be
            // found is typed by its name, so opening it fails instead of looping back here.
            if (!File.Exists(fileName) && Regex.IsMatch(fileName, @"^\.?[^.\\/:]+$")) return LYFileType.Extension;
            string extension = Path.GetExtension(fileName).ToLower();
            if (extension == ".ico") return LYFileType.ICO;
            if (_PEExtensions.Contains(extension)) return LYFileType.PE;
            return LYFileType.Other;
        }
    }
}
