namespace OpenApi.Imaging
{
    /// <summary>
    /// Ico资源项结构
    /// </summary>
    internal struct LYIconEntry
    {
        /// <summary>
        /// 宽
        /// </summary>
        public byte Width;

        /// <summary>
        /// 高
        /// </summary>
        public byte Height;

        /// <summary>
        /// 颜色数量
        /// </summary>
        public byte ColorCount;

        /// <summary>
        /// 保留
        /// </summary>
        public byte Reserved;

        /// <summary>
        /// 平面数
        /// </summary>
        public ushort Planes;

        /// <summary>
        /// 位数
        /// </summary>
        public ushort BitCount;

        /// <summary>
        /// 资源字节数
        /// </summary>
        public uint Bytes;

        /// <summary>
        /// 内存偏移
        /// </summary>
        public uint Offset;
    }
}
