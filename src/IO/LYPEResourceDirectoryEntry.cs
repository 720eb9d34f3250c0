/*
 * Entry of a resource directory: an ID and an offset within the resource section.
 */
namespace OpenApi.IO
{
    internal struct LYPEResourceDirectoryEntry
    {
        public uint Name;

        public uint OffsetToData;
    }
}
