/*
 * Holds the PE signatures and optional-header magic values for 32-bit and 64-bit images as static
 * fields.
 */
namespace OpenApi
{
    public static class LYConstants
    {
        public static ushort PE_DOS_SIGNATURE = 0x5A4D;
        public static uint PE_NT_SIGNATURE = 0x00004550;

        public static ushort PE_OPTIONAL_HEADER_MAGIC_32 = 0x10b;
        public static ushort PE_OPTIONAL_HEADER_MAGIC_64 = 0x20b;
    }

   

}
