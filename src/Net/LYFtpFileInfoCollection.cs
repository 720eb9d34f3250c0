using System;
using System.Collections.Generic;

namespace OpenApi.Net
{
    /// <summary>
    /// 文件信息集合类
    /// </summary>
    public class LYFtpFileInfoCollection : List<LYFtpFileInfo>
    {
        public new LYFtpFileInfo this[string fileName]
        {
            get
            {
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
            LYFtpFileInfoCollection file = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo files)
            {
                if (!files.IsFolder)
                {
                   file.Add(files);
                }
            });

            return file;
        }

        public LYFtpFileInfoCollection Filter( string filePattern )
        {
            LYFtpFileInfoCollection file = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo files)
            {
                if (files.Name.Match(filePattern) != string.Empty )
                {
                   file.Add(files);
                }
            });

            return file;
        }

        public LYFtpFileInfoCollection Filter(DateTime startTime)
        {
            LYFtpFileInfoCollection file = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo files)
            {
                if (files.CreateDate.CompareTo(startTime) > 0)
                {
                    file.Add( files );
                }
            });

            return file;
        }

        public LYFtpFileInfoCollection Filter(string filePattern, DateTime startTime)
        {
            LYFtpFileInfoCollection file = new LYFtpFileInfoCollection();
            this.ForEach(delegate(LYFtpFileInfo files)
            {
                if ( string.IsNullOrEmpty( filePattern ) || files.Name.Match(filePattern) != string.Empty)
                {
                    if (files.CreateDate.CompareTo(startTime) > 0)
                    {
                        file.Add(files);
                    }
                }
            });

            return file;
        }


    }
}
