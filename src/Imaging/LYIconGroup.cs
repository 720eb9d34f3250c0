namespace OpenApi.Imaging
{
    /// <summary>
    /// 表示ICO组
    /// </summary>
    public struct LYIconGroup
    {
        /// <summary>
        /// 名称
        /// </summary>
        public uint Name;

        /// <summary>
        /// 图标数组
        /// </summary>
        public LYIconInfo[] Icons;
    }
}
