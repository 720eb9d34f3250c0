/*
 * WAV format chunk fields. BlockAlign is Channels times BitPerSample/8, so stereo 16-bit gives 4.
 */
namespace OpenApi.IO.Media
{
    public struct LYWavFormat
    {
        public short FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public int BytesPerSecond;
        public short BlockAlign;
        public short BitPerSample;
    }
}
