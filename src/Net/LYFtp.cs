/*
 * Wraps FtpWebRequest to list, download, upload and delete files on one FTP server whose address,
 * port and starting folder are fixed when the object is built. Every remote operation goes through
 * _Connect, which joins the stored base URL with a relative path and applies the credentials and
 * the passive flag; the caller then sets the FTP method on the returned request. Listing parses
 * each detail line through LYFtpFileInfo and caches the detected listing format in FileSystem, so
 * later listings on the same instance reuse it. Transfers report progress through the
 * DownloadProcess and UploadProcess events.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using OpenApi.IO;

namespace OpenApi.Net
{
    public class LYFtp : ILYDownload
    {
        public string Host
        {
            get;
            private set;
        }

        public int Port
        {
            get;
            private set;
        }

        public string UserName
        {
            get;
            private set;
        }

        public string Password
        {
            get;
            private set;
        }

        public LYFileSystem FileSystem
        {
            get;
            private set;
        }

        public bool UsePassive
        {
            get;
            set;
        }

        public event LYStreamProcessEventHandler DownloadProcess;
        public event LYStreamProcessEventHandler UploadProcess;

        public LYFtp(string host, int port, string userName, string password)
        {
            if (string.IsNullOrEmpty(host))
                throw new LYNetException("未指定主机名称或IP地址！");

            if (host.IndexOf("ftp://") >= 0)
                host = host.Substring("ftp://".Length);

            string fileHost = host;
            string folder = string.Empty;

            if (host.Contains("/"))
            {
                string[] parts = host.Split(new char[] { '/' });
                fileHost = parts[0];
                // Everything after the first slash is kept as the folder, including any further
                // slashes.
                folder = host.Substring(fileHost.Length + 1);
            }

            if (fileHost.Contains(":"))
            {
                string[] parts = fileHost.Split(new char[] { ':' });
                port = parts.Length > 1 ? parts[1].Convert<int>(21) : 21;
                fileHost = parts[0];
            }

            this.Host = string.Format("ftp://{0}:{1}/{2}", fileHost, port, folder);
            this.Port = port;
            this.UserName = userName;
            this.Password = password;

            // FileSystem stays Unknown until the first recognisable listing line decides it;
            // passive mode is on unless the caller turns it off.
            this.FileSystem = LYFileSystem.Unknown;
            this.UsePassive = true;
        }

        public LYFtp(string host, string userName, string password)
            : this(host, 21, userName, password)
        {
        }

        public LYFtp(string host, int port)
            : this(host, port, string.Empty, string.Empty)
        {
        }

        public LYFtp(string host)
            : this(host, 21, string.Empty, string.Empty)
        {
        }

        private FtpWebRequest _Connect(string path)
        {
            FtpWebRequest request = WebRequest.Create(string.Format("{0}/{1}", this.Host, path).RegexReplace( "(?<!\\:)//", "/" )) as FtpWebRequest;

            if (!string.IsNullOrEmpty(this.UserName))
            {
                request.Credentials = new NetworkCredential(this.UserName, this.Password);
            }

            request.UsePassive = this.UsePassive;

            return request;
        }

        /// <summary>
        /// Loads the whole remote file into memory through ReadAll, passing the DownloadProcess
        /// handler and the size. The read timeout of 3600000 ms is one hour, which leaves room for
        /// long transfers.
        /// </summary>
        internal byte[] InternalDownloadToBuffer(string fileName, long size)
        {
            FtpWebRequest request = this._Connect( fileName );
            request.Method = WebRequestMethods.Ftp.DownloadFile;

            using (Stream stream = request.GetResponse().GetResponseStream())
            {
                stream.ReadTimeout = 3600000;

                // 读取文件
                return stream.ReadAll( this.DownloadProcess, size );
            }
        }

        /// <summary>
        /// Requests a detailed listing and keeps only lines that contain a Unix permission string
        /// or a two-digit dash-separated date; every other line is skipped.
        /// </summary>
        public LYFtpFileInfoCollection ListFilesAndDirectories(string path)
        {
            FtpWebRequest request = this._Connect(path);
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

            LYFtpFileInfoCollection fileList = new LYFtpFileInfoCollection();

            using (FtpWebResponse response = request.GetResponse() as FtpWebResponse)
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default))
                {
                    while (!reader.EndOfStream)
                    {
                        // Each entry is given the requested path, so its FullName is that path
                        // joined with the parsed name.
                        LYFtpFileInfo fileInfo = new LYFtpFileInfo( path );
                        string line = reader.ReadLine();

                        if (line.Match("[-dl][-rwxsStT]{9}") != string.Empty ||
                            line.Match("\\d{2}-\\d{2}-\\d{2}") != string.Empty)
                        {
                            // The format is fixed by the first recognised line and cached on the
                            // instance: a permission string means Unix, anything else Windows.
                            // Later lines, and later listings on the same client, are parsed the
                            // same way.
                            if (this.FileSystem == LYFileSystem.Unknown)
                            {
                                this.FileSystem = line.Match("[-dl][-rwxsStT]{9}") != string.Empty ? LYFileSystem.Unix : LYFileSystem.Windows;
                            }

                            switch (this.FileSystem)
                            {
                                case LYFileSystem.Windows:
                                    fileInfo.GetWindowsFileInfo(line);
                                    break;
                                case LYFileSystem.Unix:
                                    fileInfo.GetUnixFileInfo(line);
                                    break;
                            }

                            fileList.Add(fileInfo);
                        }
                    }
                }
            }
               
            return fileList;
        }
               
        public LYFtpFileInfoCollection ListFilesAndDirectories()
        {
            return this.ListFilesAndDirectories(string.Empty);
        }

        /// <summary>
        /// The overloads without a path list the folder set in the constructor and then keep only
        /// entries whose IsFolder is false.
        /// </summary>
        public LYFtpFileInfoCollection ListFiles()
        {
           return this.ListFilesAndDirectories().FilterFiles();
        }

        public LYFtpFileInfoCollection ListFiles(string path)
        {
           return this.ListFilesAndDirectories(path).FilterFiles();
        }

        /// <summary>
        /// Same listing as ListFiles, keeping only the entries whose IsFolder is true.
        /// </summary>
        public LYFtpFileInfoCollection ListDirectores()
        {
           return this.ListFilesAndDirectories().FilterDirectories();
        }

        public LYFtpFileInfoCollection ListDirectores(string path)
        {
           return this.ListFilesAndDirectories(path).FilterDirectories();
        }

        public byte[] DownloadToBuffer( string fileName )
        {
            return this.InternalDownloadToBuffer( fileName, 0 );
        }

        /// <summary>
        /// If the target directory is missing it is created, and the existence check is skipped
        /// because a new directory cannot already hold the file. With overlay false, an existing
        /// file throws before any network call.
        /// </summary>
        public void Download(string fileName, string destFile, bool overlay)
        {
            FileInfo file = new FileInfo( destFile );
            // 判断文件是否存在
            if ( !file.Directory.Exists)
            {
                file.Directory.Create();
            }
            else if ( file.Exists && !overlay )
            {
               throw LYIOException.FileExists( destFile );
            }

            byte[] buffer = this.DownloadToBuffer( fileName );
            // The whole download is already in memory at this point, so memory use equals the file
            // size. FileMode.Create truncates a file that already exists.
            using( FileStream stream = file.Open( FileMode.Create, FileAccess.Write ) )
            {
                stream.Write( buffer, 0, buffer.Length );
            }
        }

        public void Download( string fileName, string destFile )
        {
            this.Download(fileName, destFile, true );
        }

        /// <summary>
        /// Throws before connecting if the local file is missing, then copies it in 1024-byte
        /// chunks into the request stream.
        /// </summary>
        public void Upload( string fileName, string remoteFileName )
        {
            FileInfo file = new FileInfo(fileName);
            if (!file.Exists)
            {
                throw LYIOException.FileNotExists( fileName );
            }

            FtpWebRequest request = this._Connect(remoteFileName);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            using (Stream stream = request.GetRequestStream())
            {
                if (file.Exists)
                {
                    using ( FileStream fileStream = file.OpenRead() )
                    {
                        byte[] buffer = new byte[1024];
                        int length = fileStream.Read(buffer, 0, buffer.Length);
                        // position counts bytes read, not bytes written, so it runs up to one
                        // chunk ahead. For a 2500-byte file the handler receives 2048, 2500 and
                        // 2500, with the local FileStream as sender.
                        long position = length;

                        while (length != 0)
                        {
                            stream.Write(buffer, 0, length);
                            length = fileStream.Read(buffer, 0, buffer.Length);
                            position += length;

                            // 处理上传过程
                            if ( this.UploadProcess != null )
                            {
                                LYStreamEventArgs args = new LYStreamEventArgs(position, fileStream.Length);
                                this.UploadProcess(fileStream, args);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the delete command and reads the response stream before disposing it. A refusal
        /// from the server surfaces from GetResponse as a WebException.
        /// </summary>
        public void Delete( string fileName )
        {
            FtpWebRequest request = this._Connect(fileName);
            request.Method = WebRequestMethods.Ftp.DeleteFile;

            using (Stream stream = request.GetResponse().GetResponseStream())
            {
                stream.ReadAll();
            }
        }
    }
}
