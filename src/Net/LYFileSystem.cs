/*
 * Names file system kinds: Unknown, Windows and Unix.
 */
namespace OpenApi.Net
{
    public enum LYFileSystem
    {
        Unknown,
        Windows,
        Unix
    }
}
