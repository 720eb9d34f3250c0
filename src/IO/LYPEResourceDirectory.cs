/*
 * Resource directory header; its two entry counts, summed, give how many entries follow it.
 */
namespace OpenApi.IO
{
    internal struct LYPEResourceDirectory
    {
        public uint Characteristics;

        public uint TimeDateStamp;

        public ushort MajorVersion;

        public ushort MinorVersion;

        public ushort NumberOfNamedEntries;

        public ushort NumberOfIdEntries;
    }
}
