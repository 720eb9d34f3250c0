/*
 * Mirrors the shell's file information record so that SHGetFileInfo in WindowsAPI can fill it by
 * ref. The sequential Unicode layout keeps field order and character width matching the native
 * record.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenApi.API
{
    /// <summary>
    /// SHGetFileInfo 返回的文件信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
