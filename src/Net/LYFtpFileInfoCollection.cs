/*
 * A list of parsed FTP entries with lookup by name and several filters. Each filter builds a new
 * collection, leaves the source list unchanged, and shares the same entry objects instead of
 * copying them.
 */
using System;
using System.Collections.Generic;

namespace OpenApi.Net
{
    /// <summary>
    /// 文件信息集合类
    /// </summary>
    public class LYFtpFileInfoCollection : List<LYFtpFileInfo>
    {
        public LYFtpFileInfo this[string fileName]
        {
            get
            {
                // Matches Name exactly and case-sensitively. Returns null when nothing matches and
                // the first entry when names repeat.
                return this.Find(delegate( LYFtpFileInfo file )
                {
                    return file.Name == fileName;
                });
            }
        }

        public LYFtpFileInfoCollection FilterDirectories()
        {
            LYFtpFileInfoCollection directories = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo file)
            {
                if (file.IsFolder)
                {
                    directories.Add( file );
                }
            });

            return directories;
        }

        public LYFtpFileInfoCollection FilterFiles()
        {
            LYFtpFileInfoCollection files = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo file)
            {
                if (!file.IsFolder)
                {
                   files.Add(file);
                }
            });

            return files;
        }

        public LYFtpFileInfoCollection Filter( string filePattern )
        {
            LYFtpFileInfoCollection files = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo file)
            {
                // Keeps entries whose name gives a non-empty Match result for the pattern.
                if (file.Name.Match(filePattern) != string.Empty )
                {
                   files.Add(file);
                }
            });

            return files;
        }

        public LYFtpFileInfoCollection Filter(DateTime startTime)
        {
            LYFtpFileInfoCollection files = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo file)
            {
                // Keeps entries strictly newer than startTime. Entries whose date was never parsed
                // keep DateTime.MaxValue and pass unless startTime is MaxValue itself.
                if (file.CreateDate.CompareTo(startTime) > 0)
                {
                    files.Add( file );
                }
            });

            return files;
        }

        public LYFtpFileInfoCollection Filter(string filePattern, DateTime startTime)
        {
            LYFtpFileInfoCollection files = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo file)
            {
                // A null or empty pattern skips the name test, leaving only the date test.
                if ( string.IsNullOrEmpty( filePattern ) || file.Name.Match(filePattern) != string.Empty)
                {
                    if (file.CreateDate.CompareTo(startTime) > 0)
                    {
                        files.Add(file);
                    }
                }
            });

            return files;
        }


    }
}
