/*
 * Leaf of the resource tree; LYPEFile._ReadData uses its address and Size.
 */
namespace OpenApi.IO
{
    internal struct LYPEResourceDataEntry
    {
        public uint OffsetToData;

        public uint Size;

        public uint CodePage;

        public uint Reserved;
    }
}
