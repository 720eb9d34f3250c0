namespace OpenApi.Imaging
{
    /// <summary>
    /// Ico文件头
    /// </summary>
    internal struct LYIconHeader
    {
        /// <summary>
        /// 已保留
        /// </summary>
        public ushort Reserved;

        /// <summary>
        /// 资源类型
        /// 资源类型为 1 表示图标，资源类型为 2 表示光标
        /// </summary>
        public ushort ResourceType;

        /// <summary>
        /// 图像数量
        /// </summary>
        public ushort Count;
    }
}
