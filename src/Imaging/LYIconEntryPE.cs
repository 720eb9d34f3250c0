using System.Runtime.InteropServices;

namespace OpenApi.Imaging
{
    /// <summary>
    /// Ico资源项结构(适用于PE)
    /// </summary>
    internal struct LYIconEntryPE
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Bytes;

        /// <summary>
        /// 资源名称
        /// </summary>
        public ushort Name;
    }
}
