/*
 * WAV data chunk header: a four-byte ID, after which DataSize bytes of samples follow.
 */
using System.Runtime.InteropServices;

namespace OpenApi.IO.Media
{
    public struct LYWavDataHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DataChunkId;

        public int DataSize;
    }
}
