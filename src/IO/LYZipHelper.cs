/*
 * Reads a ZIP local file header from a file or a stream. It reads the fixed-size LYZipHeader
 * struct, then the variable-length file name that follows it, and decodes the header's packed
 * MS-DOS modification time and date. The stream must be positioned at the header, because
 * _ReadHeader reads from the current position.
 */
using System;
using System.IO;
using System.Text;

namespace OpenApi.IO
{
    /// <summary>
    /// 提供对 Zip 压缩包的操作支持。
    /// </summary>
    internal class LYZipHelper
    {
        public string FileName { get; private set; }

        public int CompressSize { get; private set; }

        public int UncompressSize { get; private set; }

        public DateTime ModifyDate { get; private set; }

        #region 构造函数

        public LYZipHelper(string fileName)
        {
            FileInfo file = new FileInfo(fileName);
            if (!file.Exists) { throw LYIOException.FileNotExists(fileName); }

            // The stream is closed once the header and name have been read; no other data is kept.
            using (FileStream stream = file.OpenRead()) { this._ReadHeader(stream); }
        }

        public LYZipHelper(Stream stream) { this._ReadHeader(stream); }

        #endregion

        private void _ReadHeader(Stream stream)
        {
            LYZipHeader header = stream.WriteToStruct<LYZipHeader>();
            // Only the first two signature bytes, "PK", are checked.
            if (header.FileType[0] != 'P' || header.FileType[1] != 'K') { throw new LYIOException("不是有效的Zip文件头！"); }

            // These byte arrays become ints in native byte order through the byte-array
            // WriteToStruct.
            this.CompressSize = header.CompressedSize.WriteToStruct<int>();
            this.UncompressSize = header.UncompressSize.WriteToStruct<int>();
            // The name is decoded with Encoding.Default, the system's ANSI code page.
            byte[] nameByte = new byte[header.FileNameSize];
            stream.Read(nameByte, 0, nameByte.Length);
            this.FileName = Encoding.Default.GetString(nameByte);

            this._ReadDate(header);
        }

        private void _ReadDate(LYZipHeader header)
        {
            // In the DOS time format, bits 0–4 hold seconds/2, bits 5–10 minutes and bits 11–15
            // hours. Example: 0x6C25 gives 13:33:10. In the date, bits 0–4 hold the day, bits 5–8
            // the month and bits 9–15 the years since 1980. A zero month or day makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            int second = (header.ModifyTime & 0x1f) * 2;
            int minute = (header.ModifyTime & 0x7e0) >> 5;
            int hour = (header.ModifyTime & 0xf800) >> 11;

            int day = header.ModifyDate & 0x001f;
            int month = (header.ModifyDate & 0x1e0) >> 5;
            int year = (header.ModifyDate & 0xfe00) >> 9;

            this.ModifyDate = new DateTime(1980 + year, month, day, hour, minute, second);
        }

        private LYZipHeader _CreateHeader()
        {
            LYZipHeader header = new LYZipHeader();
            // 80, 75 are 'P' and 'K', the same pair _ReadHeader checks.
            header.FileType = new byte[] { 80, 75, 3, 4 };
            header.Version = 20;

            return header;
        }

        private void _WriteHeader()
        {
            MemoryStream streamHeader = new MemoryStream();
            byte[] buffer = _CreateHeader().GetBytes();
            streamHeader.Write(buffer, 0, buffer.Length);
        }

        public void CreateZipFile()
        {
            this._WriteHeader();
        }
    }
}
