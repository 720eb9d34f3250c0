/*
 * Resource name record: a Length count and a wide-character NameString.
 */
using System.Runtime.InteropServices;

namespace OpenApi.IO
{
    internal struct LYPEResourceDirStringU
    {
        public ushort Length;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string NameString;
    }
}
