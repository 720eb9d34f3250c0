/*
 * Holds one icon's size, colour depth, byte count and location, built from either an ICO file
 * directory entry or a PE resource group entry. Both constructors share _SetSize, which turns a
 * stored width or height of 0 into 256. The ICO form records the file offset and allocates Data to
 * the entry's byte count, while the PE form records the resource number and leaves Data unset.
 */
using System;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 图标组中的一个图标：尺寸、颜色位数、位置与图像数据。
    /// </summary>
    public class LYIconInfo
    {
        /// <summary>
        /// 宽，文件中的 0 表示 256
        /// </summary>
        public int Width { get; private set; }
        /// <summary>
        /// 高，文件中的 0 表示 256
        /// </summary>
        public int Height { get; private set; }
        /// <summary>
        /// 位数
        /// </summary>
        public ushort BitCount { get; private set; }
        /// <summary>
        /// 资源字节数
        /// </summary>
        public uint Bytes { get; private set; }
        /// <summary>
        /// ICO 文件中的偏移
        /// </summary>
        public uint Offset { get; private set; }
        /// <summary>
        /// PE 文件中的资源编号
        /// </summary>
        public uint Name { get; private set; }
        /// <summary>
        /// 图像数据
        /// </summary>
        public byte[] Data { get; set; }

        internal LYIconInfo(LYIconEntry entry)
        {
            this._SetSize(entry.Width, entry.Height, entry.BitCount, entry.Bytes);
            this.Offset = entry.Offset;
            this.Data = new byte[entry.Bytes];
        }

        internal LYIconInfo(LYIconEntryPE entry)
        {
            // The PE entry keeps its byte count as a four-byte array, read here as a UInt32 in
            // machine byte order.
            this._SetSize(entry.Width, entry.Height, entry.BitCount, BitConverter.ToUInt32(entry.Bytes, 0));
            this.Name = entry.Name;
        }

        private void _SetSize(byte width, byte height, ushort bitCount, uint bytes)
        {
            this.Width = width == 0 ? 256 : width;
            this.Height = height == 0 ? 256 : height;
            this.BitCount = bitCount;
            this.Bytes = bytes;
        }
    }
}
