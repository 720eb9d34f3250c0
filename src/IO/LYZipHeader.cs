/*
 * Mirrors a ZIP local file header in field order, with the signature, CRC and both sizes kept as
 * four raw bytes each. The file name and extra field are not part of it: FileNameSize and
 * ExtraSize give how many bytes of each follow the header.
 */
using System.Runtime.InteropServices;

namespace OpenApi.IO
{
    internal struct LYZipHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] FileType;

        public ushort Version;
        public ushort Mark;
        public ushort CompressMethod;
        public ushort ModifyTime;
        public ushort ModifyDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] CRC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] CompressedSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] UncompressSize;
        public ushort FileNameSize;
        public ushort ExtraSize;
    }
}
