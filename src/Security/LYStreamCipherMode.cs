/*
 * Names two stream cipher modes: Official and NonOfficial.
 */
namespace OpenApi.Security
{
    public enum LYStreamCipherMode
    {
        Official,
        NonOfficial
    }
}
