using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace OpenApi.IO
{
    /// <summary>
    /// Each data directory entry is 8 bytes: a relative virtual address followed by a size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPEDataDirectory
    {
        public UInt32 VirtualAddress;
        public UInt32 Size;
    }

    /// <summary>
    /// Layout must stay sequential and exactly 64 bytes so it can be marshalled straight from the
    /// start of a file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPEDosHeader    // 64 Bytes -- IMAGE_DOS_HEADER
    {
        /// <summary>
        /// Holds the two-byte DOS signature; check it before trusting any other field.
        /// </summary>
        public UInt16 Magic;
        public UInt16 Cblp;
        public UInt16 CP;
        public UInt16 Crlc;
        public UInt16 Cparhdr;
        public UInt16 Minalloc;
        public UInt16 Maxalloc;
        public UInt16 SS;
        public UInt16 SP;
        public UInt16 Csum;
        public UInt16 IP;
        public UInt16 CS;
        public UInt16 Lfarlc;
        public UInt16 Ovno;
        /// <summary>
        /// SizeConst fixes the inline array length; changing it moves every later field and breaks
        /// the 64-byte size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] Reserved;
        public UInt16 Oemid;
        public UInt16 Oeminfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public UInt16[] Reserved2;
        /// <summary>
        /// File offset of the PE header, read from the last 4 bytes of the DOS header (offset 60).
        /// </summary>
        public Int32 Lfanew;
    }

    /// <summary>
    /// The file header that follows the PE signature, 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPEFileHeader    // 20 Bytes -- IMAGE_FILE_HEADER
    {
        public LYPEMachineType Machine;
        public UInt16 NumberOfSections;
        public UInt32 TimeDateStamp;
        public UInt32 PointerToSymbolTable;
        public UInt32 NumberOfSymbols;
        /// <summary>
        /// The section table starts this many bytes after the end of the file header.
        /// </summary>
        public UInt16 SizeOfOptionalHeader;
        public LYPECharacteristics Characteristics;
    }

    /// <summary>
    /// The optional header of a 32-bit (PE32) file, 224 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPEOptionalHeader32    // 224 Bytes -- IMAGE_OPTIONAL_HEADER32
    {
        public UInt16 Magic;
        public Byte MajorLinkerVersion;
        public Byte MinorLinkerVersion;
        public UInt32 SizeOfCode;
        public UInt32 SizeOfInitializedData;
        public UInt32 SizeOfUninitializedData;
        public UInt32 AddressOfEntryPoint;
        public UInt32 BaseOfCode;
        public UInt32 BaseOfData;
        public UInt32 ImageBase;
        public UInt32 SectionAlignment;
        public UInt32 FileAlignment;
        public UInt16 MajorOperatingSystemVersion;
        public UInt16 MinorOperatingSystemVersion;
        public UInt16 MajorImageVersion;
        public UInt16 MinorImageVersion;
        public UInt16 MajorSubsystemVersion;
        public UInt16 MinorSubsystemVersion;
        public UInt32 Win32VersionValue;
        public UInt32 SizeOfImage;
        public UInt32 SizeOfHeaders;
        public UInt32 CheckSum;
        public LYPESubsystem Subsystem;
        public UInt16 DllCharacteristics;
        public UInt32 SizeOfStackReserve;
        public UInt32 SizeOfStackCommit;
        public UInt32 SizeOfHeapReserve;
        public UInt32 SizeOfHeapCommit;
        public UInt32 LoaderFlags;
        public UInt32 NumberOfRvaAndSizes;
        /// <summary>
        /// Entry 2 locates the resources.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public LYPEDataDirectory[] DataDirectory;
    }

    /// <summary>
    /// The optional header of a 64-bit (PE32+) file, 240 bytes: no BaseOfData, and 8-byte image
    /// base, stack and heap sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPEOptionalHeader64    // 240 Bytes -- IMAGE_OPTIONAL_HEADER64
    {
        public UInt16 Magic;
        public Byte MajorLinkerVersion;
        public Byte MinorLinkerVersion;
        public UInt32 SizeOfCode;
        public UInt32 SizeOfInitializedData;
        public UInt32 SizeOfUninitializedData;
        public UInt32 AddressOfEntryPoint;
        public UInt32 BaseOfCode;
        public UInt64 ImageBase;
        public UInt32 SectionAlignment;
        public UInt32 FileAlignment;
        public UInt16 MajorOperatingSystemVersion;
        public UInt16 MinorOperatingSystemVersion;
        public UInt16 MajorImageVersion;
        public UInt16 MinorImageVersion;
        public UInt16 MajorSubsystemVersion;
        public UInt16 MinorSubsystemVersion;
        public UInt32 Win32VersionValue;
        public UInt32 SizeOfImage;
        public UInt32 SizeOfHeaders;
        public UInt32 CheckSum;
        public LYPESubsystem Subsystem;
        public UInt16 DllCharacteristics;
        public UInt64 SizeOfStackReserve;
        public UInt64 SizeOfStackCommit;
        public UInt64 SizeOfHeapReserve;
        public UInt64 SizeOfHeapCommit;
        public UInt32 LoaderFlags;
        public UInt32 NumberOfRvaAndSizes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public LYPEDataDirectory[] DataDirectory;
    }

    /// <summary>
    /// One entry of the section table, 40 bytes: where a section lies in memory and in the file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LYPESectionHeader    // 40 Bytes -- IMAGE_SECTION_HEADER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] Name;
        public UInt32 VirtualSize;
        public UInt32 VirtualAddress;
        public UInt32 SizeOfRawData;
        public UInt32 PointerToRawData;
        public UInt32 PointerToRelocations;
        public UInt32 PointerToLinenumbers;
        public UInt16 NumberOfRelocations;
        public UInt16 NumberOfLinenumbers;
        public LYPESectionCharacteristics Characteristics;
    }

    /// <summary>
    /// Backed by ushort to match the two-byte machine field in the file header.
    /// </summary>
    enum LYPEMachineType : ushort
    {
        Unknown = 0,
        I386 = 0x014c,
        R3000 = 0x0162,
        R4000 = 0x0166,
        R10000 = 0x1068,
        WCEMIPS = 0x0169,
        ALPHA = 0x0184,
        PowerPC = 0x01F0,
        SH3 = 0x01a2,
        SH3E = 0x01a4,
        SH4 = 0x01a6,
        ARM = 0x01c0,
        THUMB = 0x01c2,
        IA64 = 0x0200,
        MIPS16 = 0x0266,
        MIPSFPU = 0x0366,
        MIPSFPU16 = 0x0466,
        ALPHA64 = 0x0284,	// aka AXP64
        /// <summary>
        /// Values are checked against the header field exactly, so unknown machines fall outside
        /// the named members.
        /// </summary>
        AMD64 = 0x8664, // AMD64 (K8)
    }

    /// <summary>
    /// Characteristics
    /// </summary>
    [Flags]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    enum LYPECharacteristics : ushort
    {
        /// <summary>
        /// LYPECharacteristics flags from winnt.h.
        /// IMAGE_FILE_RELOCS_STRIPPED
        /// </summary>
        RelocsStripped = 0x0001,

        /// <summary>
        /// Image is executable.
        /// IMAGE_FILE_EXECUTABLE_IMAGE
        /// </summary>
        ExecutableImage = 0x0002,

        /// <summary>
        /// Line numbers stripped.
        /// [Deprecated] 
        /// IMAGE_FILE_LINE_NUMS_STRIPPED
        /// </summary>
        LineNumsStripped = 0x0004,

        /// <summary>
        /// Local symbols stripped
        /// [Deprecated].
        /// IMAGE_FILE_LOCAL_SYMS_STRIPPED
        /// </summary>
        LocalSymsStripped = 0x0008,

        /// <summary>
        /// Aggressively trim working set.
        /// IMAGE_FILE_AGGRESIVE_WS_TRIM
        /// </summary>
        AggressiveWSTrim = 0x0010,

        /// <summary>
        /// App can handle >2gb addresses.
        /// IMAGE_FILE_LARGE_ADDRESS_AWARE
        /// </summary>
        LargeAddressAware = 0x0020,

        /// <summary>
        /// Bytes of machine word are reversed.
        /// [Deprecated]
        /// IMAGE_FILE_BYTES_REVERSED_LO
        /// </summary>
        BytesReversedLO = 0x0080,

        /// <summary>
        /// 32-bit machine.
        /// IMAGE_FILE_32BIT_MACHINE
        /// </summary>
        Bit32Machine = 0x0100,

        /// <summary>
        /// Debug info stripped from file in .DBG file.
        /// IMAGE_FILE_DEBUG_STRIPPED
        /// </summary>
        DebugStripped = 0x0200,

        /// <summary>
        /// If Image is on removable media, copy and run from the swap file.
        /// IMAGE_FILE_REMOVABLE_RUN_FROM_SWAP
        /// </summary>
        RemovableRunFromSwap = 0x0400,

        /// <summary>
        /// If Image is on Net, copy and run from the swap file.
        /// IMAGE_FILE_NET_RUN_FROM_SWAP
        /// </summary>
        NetRunFromSwap = 0x0800,

        /// <summary>
        /// System file.
        /// IMAGE_FILE_SYSTEM
        /// </summary>
        System = 0x1000,

        /// <summary>
        /// File is a DLL.
        /// IMAGE_FILE_DLL
        /// </summary>
        DLL = 0x2000,

        /// <summary>
        /// File should only be run on a UP machine.
        /// IMAGE_FILE_UP_SYSTEM_ONLY
        /// </summary>
        UpSystemOnly = 0x4000,

        /// <summary>
        /// Bytes of machine word are reversed.
        /// [Deprecated]
        /// IMAGE_FILE_BYTES_REVERSED_HI
        /// </summary>
        BytesReversedHI = 0x8000,
    }
}
