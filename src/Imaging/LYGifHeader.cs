using System.Runtime.InteropServices;

namespace OpenApi.Imaging
{
    /// <summary>
    /// GIF文件结构类型
    /// </summary>
    public struct LYGifHeader
    {
        /// <summary>
        /// 签名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Signature;

        /// <summary>
        /// 版本
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Version;

        /// <summary>
        /// 宽
        /// </summary>
        public short Width;

        /// <summary>
        /// 高
        /// </summary>
        public short Height;
    }
}
