using System.Runtime.InteropServices;

namespace OpenApi.API
{
    /// <summary>
    /// Windows API 使用的颜色结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct COLORREF
    {
        /// <summary>
        /// 红色
        /// </summary>
        public byte Red;
        /// <summary>
        /// 绿色
        /// </summary>
        public byte Green;
        /// <summary>
        /// 蓝色
        /// </summary>
        public byte Blue;
        /// <summary>
        /// 不使用
        /// </summary>
        public byte Unused;

        /// <summary>
        /// 构造一个指定颜色的新实例
        /// </summary>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        public COLORREF(byte red, byte green, byte blue)
        {
            // Field order is Red, Green, Blue, Unused. Packed little-endian in sequence, this
            // gives the native COLORREF value 0x00BBGGRR.
            this.Unused = 0;
            this.Blue = blue;
            this.Green = green;
            this.Red = red;
        }
    }
}
