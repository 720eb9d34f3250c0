/*
 * How LYPEFile.ReadResources matches names: Index picks by position, Name by resource ID.
 */
namespace OpenApi.IO
{
    internal enum LYPEResourceSearchType
    {
        All,
        Index,
        Name
    }
}
