using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;

namespace OpenApi.IO
{
    /// <summary>
    /// 引用类型
    /// </summary>
    public struct LYPEResource
    {
        /// <summary>
        /// 引用名称
        /// </summary>
        public uint[] Name;

        /// <summary>
        /// 引用数据
        /// </summary>
        public byte[] Buffer;
    }

    /// <summary>
    /// Mirrors the PE resource data entry, 16 bytes in file order. OffsetToData is a virtual
    /// address of the raw resource bytes, not a file offset, so it has to be mapped through the
    /// section table before reading. Size is the byte count found there.
    /// </summary>
    internal struct LYPEResourceDataEntry
    {
        public uint OffsetToData;

        public uint Size;

        public uint CodePage;

        public uint Reserved;
    }

    /// <summary>
    /// In a PE file, Length counts UTF-16 characters, not bytes, and the name that follows has no
    /// terminating zero, so reads must stop after Length characters.
    /// </summary>
    internal struct LYPEResourceDirStringU
    {
        public ushort Length;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string NameString;
    }

    /// <summary>
    /// Mirrors the PE resource directory header, 16 bytes. The entries follow it directly:
    /// NumberOfNamedEntries named entries first, then NumberOfIdEntries numeric ones. The entry
    /// count is their sum.
    /// </summary>
    internal struct LYPEResourceDirectory
    {
        public uint Characteristics;

        public uint TimeDateStamp;

        public ushort MajorVersion;

        public ushort MinorVersion;

        public ushort NumberOfNamedEntries;

        public ushort NumberOfIdEntries;
    }

    /// <summary>
    /// When the high bit of Name is set, the low 31 bits give the offset of a name string from the
    /// start of the resource section. Otherwise Name is a numeric ID. When the high bit of
    /// OffsetToData is set, the low 31 bits point to a nested directory rather than a data entry.
    /// </summary>
    internal struct LYPEResourceDirectoryEntry
    {
        public uint Name;

        public uint OffsetToData;
    }

    /// <summary>
    /// All, Index and Name select how matching resources are picked during a search.
    /// </summary>
    internal enum LYPEResourceSearchType
    {
        All,
        Index,
        Name
    }

    /// <summary>
    /// 资源类型
    /// </summary>
    public enum LYPEResourceType : uint
    {
        /// <summary>
        /// 光标：CUR
        /// </summary>
        RT_CURSOR = 1,
        /// <summary>
        /// 位图：BMP
        /// </summary>
        RT_BITMAP,
        /// <summary>
        /// 图标：ICO
        /// </summary>
        RT_ICON,
        /// <summary>
        /// 菜单
        /// </summary>
        RT_MENU,
        /// <summary>
        /// 对话框：DIALOG
        /// </summary>
        RT_DIALOG,
        /// <summary>
        /// 字符串
        /// </summary>
        RT_STRING,
        /// <summary>
        /// 字体文件：FONT
        /// </summary>
        RT_FONTDIR,
        /// <summary>
        /// 字体
        /// </summary>
        RT_FONT,
        /// <summary>
        /// 加速键表
        /// </summary>
        RT_ACCELERATOR,
        /// <summary>
        /// 类型数据
        /// </summary>
        RT_RCDATA,
        /// <summary>
        /// 消息表
        /// </summary>
        RT_MESSAGETABLE,
        /// <summary>
        /// 图标组
        /// </summary>
        RT_GROUPICON = 14,
        /// <summary>
        /// These values are the numeric resource type IDs stored in PE files, so they must not be
        /// renumbered. That is why the group icon is 14 and the manifest is 24, with gaps before
        /// them.
        /// </summary>
        RT_MANIFEST = 24
    }

    /// <summary>
    /// Bit values of the PE section header Characteristics field. They combine, so test with
    /// bitwise AND rather than equality.
    /// </summary>
    [Flags]
    internal enum LYPESectionCharacteristics : uint
    {
        Code = 32u,
        InitializedData = 64u,
        UninitializedData = 128u,
        ForbidCache = 67108864u,
        ForbidPage = 134217728u,
        ShareSection = 268435456u,
        ExecuteSection = 536870912u,
        ReadSection = 1073741824u,
        WriteSection = 2147483648u
    }

    /// <summary>
    /// Stored as a 16-bit field to match the Subsystem value in the PE optional header. Values 4
    /// and 6 are not defined here.
    /// </summary>
    internal enum LYPESubsystem : ushort
    {
        Unkonwn,
        Native,
        WindowsGUI,
        WindowsCUI,
        OS2CUI = 5,
        PosixCUI = 7,
        NativeWindows,
        WIndowsCEGui
    }

    public delegate void LYStreamProcessEventHandler(Stream sender, LYStreamEventArgs e);

    /// <summary>
    /// Field order and widths follow the ZIP local file header. Sequential layout gives
    /// 4+2*5+4+4+4+2+2 = 30 bytes, the fixed header length. The file name (FileNameSize bytes) and
    /// then the extra field (ExtraSize bytes) follow it before the entry data. Reordering or
    /// resizing any field shifts every later one.
    /// </summary>
    internal struct LYZipHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] FileType;

        public ushort Version;
        public ushort Mark;
        public ushort CompressMethod;
        public ushort ModifyTime;
        public ushort ModifyDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] CRC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] CompressedSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] UncompressSize;
        public ushort FileNameSize;
        public ushort ExtraSize;
    }
}

namespace OpenApi.IO.Media
{
    /// <summary>
    /// Occupies 8 bytes. DataSize is the number of sample bytes that directly follow this header.
    /// </summary>
    public struct LYWavDataHeader
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DataChunkId;

        public int DataSize;
    }

    /// <summary>
    /// Laid out as 16 bytes in file order. BlockAlign is Channels * BitPerSample / 8, and
    /// BytesPerSecond is SamplesPerSecond * BlockAlign. For example, stereo 16-bit audio at 44100
    /// Hz gives 4 and 176400.
    /// </summary>
    public struct LYWavFormat
    {
        public short FormatTag;
        public short Channels;
        public int SamplesPerSecond;
        public int BytesPerSecond;
        public short BlockAlign;
        public short BitPerSample;
    }

    /// <summary>
    /// With the default ANSI marshaling each char takes one byte, so this header is 20 bytes.
    /// FileSize is the whole file length minus 8. ChunkSize is the length of the format chunk that
    /// follows, 16 for a plain LYWavFormat.
    /// </summary>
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

namespace OpenApi.IO.Modem
{
    public delegate void LYModemDataReceivedEventHandler(LYModemBase modem, LYModemDataReceivedEventArgs e);

    public delegate void LYModemDialCompletedEventHandler(LYModemBase modem, EventArgs e);

    public delegate void LYModemDialStartEventHandler(LYModemBase modem, EventArgs e);

    public enum LYModemState
    {
        Opened,
        Dialing,
        Closed,
        HandUp
    }
}

namespace OpenApi.Imaging
{
    public enum LYBlendMode
    {
        Solid,
        Linear
    }

    public enum LYBorderLineStyle
    {
        None,
        Single,
        Double
    }

    public enum LYFillMode
    {
        Solid,
        Linear,
        Strip
    }

    /// <summary>
    /// GIF文件结构类型
    /// </summary>
    public struct LYGifHeader
    {
        /// <summary>
        /// 签名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Signature;

        /// <summary>
        /// 版本
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Version;

        /// <summary>
        /// 宽
        /// </summary>
        public short Width;

        /// <summary>
        /// 高
        /// </summary>
        public short Height;
    }

    /// <summary>
    /// Ico资源项结构
    /// </summary>
    internal struct LYIconEntry
    {
        /// <summary>
        /// 宽
        /// </summary>
        public byte Width;

        /// <summary>
        /// 高
        /// </summary>
        public byte Height;

        /// <summary>
        /// 颜色数量
        /// </summary>
        public byte ColorCount;

        /// <summary>
        /// 保留
        /// </summary>
        public byte Reserved;

        /// <summary>
        /// 平面数
        /// </summary>
        public ushort Planes;

        /// <summary>
        /// 位数
        /// </summary>
        public ushort BitCount;

        /// <summary>
        /// 资源字节数
        /// </summary>
        public uint Bytes;

        /// <summary>
        /// 内存偏移
        /// </summary>
        public uint Offset;
    }

    /// <summary>
    /// Ico资源项结构(适用于PE)
    /// </summary>
    internal struct LYIconEntryPE
    {
        /// <summary>
        /// 宽
        /// </summary>
        public byte Width;

        /// <summary>
        /// 高
        /// </summary>
        public byte Height;

        /// <summary>
        /// 颜色数量
        /// </summary>
        public byte ColorCount;

        /// <summary>
        /// 保留
        /// </summary>
        public byte Reserved;

        /// <summary>
        /// 平面数
        /// </summary>
        public ushort Planes;

        /// <summary>
        /// 位数
        /// </summary>
        public ushort BitCount;

        /// <summary>
        /// 资源字节数
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Bytes;

        /// <summary>
        /// 资源名称
        /// </summary>
        public ushort Name;
    }

    /// <summary>
    /// 表示ICO组
    /// </summary>
    public struct LYIconGroup
    {
        /// <summary>
        /// 名称
        /// </summary>
        public uint Name;

        /// <summary>
        /// 图标数组
        /// </summary>
        public LYIconInfo[] Icons;
    }

    /// <summary>
    /// Ico文件头
    /// </summary>
    internal struct LYIconHeader
    {
        /// <summary>
        /// 已保留
        /// </summary>
        public ushort Reserved;

        /// <summary>
        /// 资源类型
        /// 资源类型为 1 表示图标，资源类型为 2 表示光标
        /// </summary>
        public ushort ResourceType;

        /// <summary>
        /// 图像数量
        /// </summary>
        public ushort Count;
    }

    public enum LYImageLayout
    {
        None,
        Tile,
        Center,
        Stretch,
        Zoom
    }
}

namespace OpenApi.Net
{
    public interface ILYDownload
    {
        byte[] DownloadToBuffer(string path);

        void Download(string path, string destFile, bool overlay);

        void Download(string path, string destFile);
    }

    public enum LYContentType
    {
        Json,
        Xml
    }

    public enum LYFileSystem
    {
        Unknown,
        Windows,
        Unix
    }

    public enum LYHttpContentType
    {
        Form,
        MultiForm,
        Xml,
        Html,
        Json
    }

    public enum LYRequestMethod
    {
        Get,
        Post,
        Put,
        Delete
    }

    public enum LYSmsSendMode
    {
        Sms10001 = 10001,
        Sms106 = 106
    }

    public enum LYTCPSender
    {
        Server,
        Client,
        Exception
    }

    public enum LYTelnetCommandMethod
    {
        IS,
        SEND,
        INFO
    }

    public enum LYTelnetCommandType
    {
        VAR,
        VALUE,
        ESC,
        USERVAR
    }
}

namespace OpenApi.Security
{
    public enum LYCipherMode
    {
        /// <summary>
        /// The numbering matches System.Security.Cryptography.CipherMode, so a direct cast between
        /// the two keeps the meaning.
        /// </summary>
        CBC = 1,
        ECB = 2,
        OFB = 3,
        CFB = 4,
        CTS = 5
    }

    public enum LYHasher
    {
        Md5,
        Sha1,
        Sha384,
        Sha256,
        Sha512
    }

    public enum LYPaddingMode
    {
        /// <summary>
        /// The numbering matches System.Security.Cryptography.PaddingMode, so a direct cast between
        /// the two keeps the meaning.
        /// </summary>
        None = 1,
        PKCS7 = 2,
        Zeros = 3,
        ANSIX923 = 4,
        ISO10126 = 5
    }

    public enum LYPlayfairMode
    {
        Row,
        Column
    }

    public enum LYSimpleType
    {
        Normal,
        Aes
    }

    public enum LYStreamCipherMode
    {
        Official,
        NonOfficial
    }
}

namespace OpenApi.Shell
{
    /// <summary>
    /// 表示命令行参数解析回调
    /// </summary>
    /// <param name="sender">LYConsole</param>
    /// <param name="e">参数</param>
    public delegate void LYArgumentCallback(LYConsole sender, LYArgumentCallbackArgs e);

    /// <summary>
    /// 表示命令行参数数据类型
    /// </summary>
    public enum LYArgumentType
    {
        /// <summary>
        /// 文本
        /// </summary>
        String,
        /// <summary>
        /// 整数
        /// </summary>
        Int32,
        /// <summary>
        /// 小数
        /// </summary>
        Double,
        /// <summary>
        /// 布尔值
        /// </summary>
        Boolean
    }
}

namespace OpenApi.Threading
{
    public delegate void LYTaskExceptionEventHandler(LYTask sender, LYTaskExceptionEventArgs e);

    public delegate void LYTaskPoolCompletedEventHandler(LYTaskPool sender, EventArgs e);
}

namespace OpenApi.WMI
{
    public interface ILYWMI
    {
        ManagementObject MO { get; }
        string WMIName { get; }
    }
}
