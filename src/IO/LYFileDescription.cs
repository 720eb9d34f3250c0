/*
 * Splits a registry icon location into the file that holds the icon and the icon's index.
 */
namespace OpenApi.IO
{
    /// <summary>
    /// 文件类型的说明和图标位置
    /// </summary>
    public class LYFileDescription
    {
        /// <summary>
        /// 图标所在的文件
        /// </summary>
        public string IconFile { get; private set; }

        /// <summary>
        /// 图标的索引(负数为资源 ID)
        /// </summary>
        public int IconIndex { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="typeDescription">文件类型说明</param>
        /// <param name="iconLocation">注册表中的图标位置，形如 "路径,索引"</param>
        public LYFileDescription(string typeDescription, string iconLocation)
        {
            // Null becomes empty, which gives an empty IconFile and index 0.
            iconLocation = iconLocation ?? string.Empty;

            int comma = iconLocation.LastIndexOf(',');
            int index = 0;
            // Only the last comma counts, so commas inside the path stay; when the tail is not an
            // integer, the whole text is the file and the index stays 0. Example: "C:\a.exe",3
            // gives index 3 and, once the quotes are trimmed, C:\a.exe.
            if (comma >= 0 && int.TryParse(iconLocation.Substring(comma + 1).Trim(), out index))
            {
                iconLocation = iconLocation.Substring(0, comma);
            }
            this.IconFile = iconLocation.Trim().Trim('"');
            this.IconIndex = index;
        }
    }
}
