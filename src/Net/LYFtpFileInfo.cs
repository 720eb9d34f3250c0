/*
 * Holds one entry parsed from a line of an FTP detailed listing, with parsers for the Windows and
 * Unix layouts. The client builds the object with the listed path and then calls the parser that
 * matches its cached format. If the line does not match that parser's pattern, the constructor
 * defaults remain. FullName combines the path with the parsed name.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace OpenApi.Net
{
    /// <summary>
    /// 文件信息类
    /// </summary>
    public class LYFtpFileInfo
    {
        public string Name
        {
            get;
            private set;
        }

        public string Path 
        {
            get;
            private set;
        }

        /// <summary>
        /// A null Path is normalised to empty here. A path that already ends in "/Name" or equals
        /// Name is returned as it is, so "pub/a.txt" stays unchanged. Otherwise the two are joined:
        /// Path "pub" with Name "a.txt" gives "pub/a.txt", and an empty Path gives "/a.txt".
        /// </summary>
        public string FullName
        {
            get
            {
                if (string.IsNullOrEmpty(this.Path))
                {
                    this.Path = string.Empty;
                }

                if ( this.Path == this.Name || this.Path.EndsWith( "/" + this.Name ))
                {
                    return this.Path;
                }

                return string.Format("{0}/{1}", this.Path, this.Name);
            }
        }

        public long Size
        {
            get;
            private set;
        }

        public bool IsFolder
        {
            get;
            private set;
        }

        public DateTime CreateDate
        {
            get;
            private set;
        }

        internal LYFtpFileInfo(string path)
        {
            this.Name = string.Empty;
            this.Path = path;
            this.Size = 0;
            IsFolder = false;
            // DateTime.MaxValue marks a date that was never parsed; the collection's date filters
            // treat it as later than any start time.
            this.CreateDate = DateTime.MaxValue;
        }

        internal void GetWindowsFileInfo(string file)
        {
            // Parse line 
            //
            // 05-17-12  03:32PM       <DIR>          Directory for SDK's for packages of my own
            // 05-17-12  03:29PM           1208121154 xxxxxxxxxxx-Soft-110403.rar

            Regex r = new Regex("([0-9\\-:APM ]+) +(<DIR>)* +([0-9]*) +(.+)");
            Match m = r.Match(file);

            // Group 1 holds the date and time text, group 2 the <DIR> marker, group 3 the size and
            // group 4 the name. The date is parsed with en-US rules, month first, and only
            // non-directories read a size, so directories keep 0.
            if (m.Value != string.Empty)
            {
                this.Name = m.Groups[4].Value.Trim();

                IFormatProvider ifm = new CultureInfo( "en-US", true);
                this.CreateDate = System.DateTime.Parse( m.Groups[1].Value, ifm );
                this.IsFolder = m.Groups[2].Value != string.Empty;

                if (!this.IsFolder)
                {
                    this.Size = m.Groups[3].Value.Convert<long>();
                }
            }
        }

        /// <summary>
        /// Group 6 holds the date and the name together. The first 12 characters are the date, in
        /// the fixed-width column shown above, and the name starts at index 13. The remaining text
        /// must therefore be at least 13 characters long, or Substring throws.
        /// </summary>
        internal void GetUnixFileInfo(string file)
        {
            // Parse line 
            //
            // drwxr-xr-x    2 unknown  unknown          4096 Apr 21 15:34 libgcc
            // -rw-r--r--    1 unknown  unknown       1168131 Jan 16  2007 SCMPro.rar

            Regex r = new Regex( "([-dl][-rwxsStT]{9}) +([0-9]+) +([\\S]+) +([\\S]+) +([0-9]+) +(.+)" );
            Match m = r.Match(file);

            if (m.Value != string.Empty)
            {
                this.Size = m.Groups[5].Value.Convert<long>(); // FileSize

                // 获取文件名
                string fileName = m.Groups[6].Value;
                this.Name = fileName.Substring(13).Trim();          // FileName

                // 获取时间日期
                string fileCreateDate = fileName.Substring(0, 12);
                r = new Regex("[a-z]{3} [0-9]{1,2}", RegexOptions.IgnoreCase);

                // Recent entries show a time instead of a year. When no four-digit year follows
                // the day, the current year is inserted after the day, so "Apr 21 15:34" still
                // parses as a full date.
                if ( r.IsMatch(fileCreateDate) )
                {
                    Regex yearRegex = new Regex( "[a-z]{3} [0-9]{1,2} +[0-9]{4}", RegexOptions.IgnoreCase);

                    if (!yearRegex.IsMatch( fileCreateDate ))
                    {
                        fileCreateDate = r.Replace(fileCreateDate, "$0 " + DateTime.Now.Year);
                    }
                }

                IFormatProvider ifm = new CultureInfo( "en-US", true );
                this.CreateDate = System.DateTime.Parse( fileCreateDate, ifm );

                // 判断是否文件夹
                this.IsFolder = m.Groups[1].Value.Substring(0, 1) == "d";
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
