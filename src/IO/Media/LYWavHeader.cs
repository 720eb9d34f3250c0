/*
 * RIFF WAVE file header up to the format chunk's size. FileSize counts the bytes after its own
 * field, so it is the file length minus 8.
 */
using System.Runtime.InteropServices;

namespace OpenApi.IO.Media
{
    public struct LYWavHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] RIFFType;

        public int FileSize;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] WaveType;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] WaveFmt;

        public int ChunkSize;
    }
}
