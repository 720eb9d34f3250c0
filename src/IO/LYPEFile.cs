/*
 * Reads a Portable Executable file's headers when constructed and walks its resource tree on
 * request, keeping the file open until Dispose. The constructor checks the DOS and NT signatures,
 * then keeps the file header, the optional-header magic, the resource data directory and the
 * section table. ReadResources uses them through _ReadDirectory, _ReadData and _ToOffset, which
 * all seek the one shared stream, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenApi.IO
{
    /// <summary>
    /// 表示一个 PE 文件（可执行文件或动态链接库）：读取它的文件头与资源。
    /// </summary>
    public class LYPEFile : IDisposable
    {
        #region 字段
        private FileStream _Stream;
        private LYPEFileHeader _FileHeader;
        private ushort _Magic;
        // 资源目录
        private LYPEDataDirectory _Resource;
        private LYPESectionHeader[] _Sections;
        #endregion

        #region 属性
        /// <summary>
        /// 获取一个值，该值指示文件是否为动态链接库。
        /// </summary>
        public bool IsDLL { get { return (this._FileHeader.Characteristics & LYPECharacteristics.DLL) != 0; } }
        /// <summary>
        /// 获取一个值，该值指示文件是否为可执行文件（不是动态链接库）。
        /// </summary>
        public bool IsExecute { get { return !this.IsDLL && (this._FileHeader.Characteristics & LYPECharacteristics.ExecutableImage) != 0; } }
        /// <summary>
        /// 获取一个值，该值指示文件是否为 32 位（PE32）。
        /// </summary>
        public bool Is32Bit { get { return this._Magic == LYConstants.PE_OPTIONAL_HEADER_MAGIC_32; } }
        /// <summary>
        /// 获取一个值，该值指示文件是否为 64 位（PE32+）。
        /// </summary>
        public bool Is64Bit { get { return this._Magic == LYConstants.PE_OPTIONAL_HEADER_MAGIC_64; } }
        #endregion

        #region 构造函数
        /// <summary>
        /// 打开指定的 PE 文件并读取它的文件头。
        /// </summary>
        /// <param name="fileName">文件路径。</param>
        /// <exception cref="LYIOException">文件不是 PE 文件。</exception>
        public LYPEFile(string fileName)
        {
            // The stream opened here is disposed in the catch below if any check or read fails, so
            // a failed constructor leaves no file open.
            this._Stream = File.OpenRead(fileName);
            try
            {
                LYPEDosHeader dos = this._Stream.WriteToStruct<LYPEDosHeader>();
                if (dos.Magic != LYConstants.PE_DOS_SIGNATURE) { throw new LYIOException(string.Format("{0}不是PE文件！", fileName)); }

                byte[] signature = new byte[4];
                // Lfanew in the DOS header is the file offset of the four-byte NT signature, which
                // must match.
                this._Stream.Seek(dos.Lfanew, SeekOrigin.Begin);
                this._Stream.Read(signature, 0, signature.Length);
                if (BitConverter.ToUInt32(signature, 0) != LYConstants.PE_NT_SIGNATURE) { throw new LYIOException(string.Format("{0}不是PE文件！", fileName)); }

                this._FileHeader = this._Stream.WriteToStruct<LYPEFileHeader>();
                // Sections begin right after the optional header, whose size the file header
                // gives. The position is taken before the optional header is read, so the 32- or
                // 64-bit read does not change it.
                long sections = this._Stream.Position + this._FileHeader.SizeOfOptionalHeader;
                // This is read in the 32-bit form first, since the magic sits in the same place in
                // both forms and decides which layout applies.
                LYPEOptionalHeader32 header32 = this._Stream.WriteToStruct<LYPEOptionalHeader32>();
                this._Magic = header32.Magic;
                this._Resource = header32.DataDirectory[2];
                if (this.Is64Bit)
                {
                    // The 64-bit optional header lays its fields out differently, so the resource
                    // entry sits elsewhere. The stream returns to the optional header's start and
                    // rereads it in that form.
                    this._Stream.Seek(sections - this._FileHeader.SizeOfOptionalHeader, SeekOrigin.Begin);
                    this._Resource = this._Stream.WriteToStruct<LYPEOptionalHeader64>().DataDirectory[2];
                }

                this._Stream.Seek(sections, SeekOrigin.Begin);
                this._Sections = new LYPESectionHeader[this._FileHeader.NumberOfSections];
                for (int i = 0; i < this._Sections.Length; i++) { this._Sections[i] = this._Stream.WriteToStruct<LYPESectionHeader>(); }
            }
            catch
            {
                this._Stream.Dispose();
                throw;
            }
        }
        #endregion

        #region 资源
        /// <summary>
        /// 读取指定类型的资源。
        /// </summary>
        /// <param name="type">资源类型。</param>
        /// <param name="index">0 或正数为该类型的第 index 个资源；负数为编号是 -index 的资源。</param>
        /// <returns>找到的资源（每种语言一项），Name 依次为资源编号与语言编号；没有时为空列表。</returns>
        public List<LYPEResource> ReadResources(LYPEResourceType type, int index)
        {
            List<LYPEResource> resources = new List<LYPEResource>();
            // A negative index selects by resource ID, so -5 searches for ID 5. Zero or more picks
            // that position among the type's entries, so 0 is the first.
            LYPEResourceSearchType search = index < 0 ? LYPEResourceSearchType.Name : LYPEResourceSearchType.Index;
            // A zero address means there is no resource directory, giving an empty list.
            if (this._Resource.VirtualAddress == 0) { return resources; }
            long root = this._ToOffset(this._Resource.VirtualAddress);

            // The tree has three levels: type, then name (or ID), then language, whose entries
            // point to the data.
            foreach (LYPEResourceDirectoryEntry typeEntry in this._ReadDirectory(root, 0))
            {
                if (typeEntry.Name != (uint)type) { continue; }
                LYPEResourceDirectoryEntry[] names = this._ReadDirectory(root, typeEntry.OffsetToData);
                for (int i = 0; i < names.Length; i++)
                {
                    // With Index search, i is compared with index; otherwise the entry's Name must
                    // equal -index cast to uint. Example: index -3 matches Name 3, while index 2
                    // matches the third entry whatever its ID.
                    if (search == LYPEResourceSearchType.Index ? i != index : names[i].Name != (uint)-index) { continue; }
                    foreach (LYPEResourceDirectoryEntry language in this._ReadDirectory(root, names[i].OffsetToData))
                    {
                        LYPEResource resource = new LYPEResource();
                        resource.Name = new uint[] { names[i].Name, language.Name };
                        resource.Buffer = this._ReadData(root, language.OffsetToData);
                        resources.Add(resource);
                    }
                }
            }

            return resources;
        }

        /// <summary>
        /// Reads one directory's header and then its entries, which follow it directly. Named and
        /// ID entries are counted together, so both kinds come back in file order.
        /// </summary>
        private LYPEResourceDirectoryEntry[] _ReadDirectory(long root, uint offset)
        {
            // The high bit marks a directory; the low 31 bits count from the start of the resources.
            this._Stream.Seek(root + (offset & 0x7FFFFFFF), SeekOrigin.Begin);
            LYPEResourceDirectory directory = this._Stream.WriteToStruct<LYPEResourceDirectory>();
            LYPEResourceDirectoryEntry[] entries = new LYPEResourceDirectoryEntry[directory.NumberOfNamedEntries + directory.NumberOfIdEntries];
            for (int i = 0; i < entries.Length; i++) { entries[i] = this._Stream.WriteToStruct<LYPEResourceDirectoryEntry>(); }
            return entries;
        }

        /// <summary>
        /// The data entry's own offset is relative to the resource root. Its OffsetToData is a
        /// virtual address, so that one goes through _ToOffset.
        /// </summary>
        private byte[] _ReadData(long root, uint offset)
        {
            this._Stream.Seek(root + offset, SeekOrigin.Begin);
            LYPEResourceDataEntry entry = this._Stream.WriteToStruct<LYPEResourceDataEntry>();
            byte[] buffer = new byte[entry.Size];
            this._Stream.Seek(this._ToOffset(entry.OffsetToData), SeekOrigin.Begin);
            this._Stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Maps a virtual address to its file offset through the section that holds it.
        /// </summary>
        private long _ToOffset(uint address)
        {
            // A section covers its VirtualAddress up to the larger of its virtual and raw sizes.
            // Example: address 0x2010, in a section at 0x2000 with raw data at 0x600, maps to
            // 0x610.
            foreach (LYPESectionHeader section in this._Sections)
            {
                if (address >= section.VirtualAddress && address < section.VirtualAddress + Math.Max(section.VirtualSize, section.SizeOfRawData))
                {
                    return address - section.VirtualAddress + section.PointerToRawData;
                }
            }
            // An address outside every section raises LYIOException rather than yielding a guessed
            // offset.
            throw new LYIOException("资源不在任何节中！");
        }
        #endregion

        /// <summary>
        /// 关闭文件。
        /// </summary>
        public void Dispose() { this._Stream.Dispose(); }
    }
}
