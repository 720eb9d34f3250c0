/*
 * Exercises LYFtp against a local FTP server whose root folder is also reachable on disk. Each
 * test prepares files directly under that root, then checks what the client lists, transfers or
 * deletes. Connect makes the test's own folder first and returns a client pointed at it, so the
 * tests share no files. The last test needs no server: it feeds fixed listing lines to
 * LYFtpFileInfo and checks the parsed fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using OpenApi.IO;
using OpenApi.Net;
using Xunit;

namespace OpenApi.Tests
{
    /// <summary>LYFtp against pyftpdlib, which tests/services/ftp.sh starts on OPENAPI_FTP_ROOT.</summary>
    public class FtpTests
    {
        /// <summary>
        /// Server root on local disk, read from the environment; if the variable is unset,
        /// Path.Combine throws ArgumentNullException and every test fails early.
        /// </summary>
        private static readonly string Root = Environment.GetEnvironmentVariable("OPENAPI_FTP_ROOT");

        private static LYFtp Connect(string folder)
        {
            Directory.CreateDirectory(Path.Combine(Root, folder));
            return new LYFtp("127.0.0.1:" + Environment.GetEnvironmentVariable("OPENAPI_FTP_PORT") + "/" + folder,
                Environment.GetEnvironmentVariable("OPENAPI_FTP_USER"), Environment.GetEnvironmentVariable("OPENAPI_FTP_PASSWORD"));
        }

        [Fact]
        public void ListsAndFiltersAFolderTwoLevelsDown()
        {
            LYFtp ftp = Connect("list/deep");
            string folder = Path.Combine(Root, "list", "deep");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            // Group-shared and sticky, listed as drwxr-sr-t.
            Process.Start("chmod", "g+s,+t " + Path.Combine(folder, "sub")).WaitForExit();
            File.WriteAllText(Path.Combine(folder, "new.txt"), "12345");
            // Written first so the file exists; it is then grown to 3L << 30 = 3,221,225,472
            // bytes, past Int32.MaxValue, so the listed size must be parsed as long.
            File.WriteAllText(Path.Combine(folder, "old.log"), "1");
            // Over 2 GB, sparse.
            using (FileStream log = File.OpenWrite(Path.Combine(folder, "old.log"))) { log.SetLength(3L << 30); }
            // Listed with a year instead of a time: "Jan 16  2007".
            File.SetLastWriteTime(Path.Combine(folder, "old.log"), new DateTime(2007, 1, 16, 12, 0, 0));

            // One listing serves all the checks below. Names are sorted before comparing because
            // the server's order is not fixed, and formatting an entry gives its name.
            LYFtpFileInfoCollection all = ftp.ListFilesAndDirectories();
            Assert.Equal(new[] { "new.txt", "old.log", "sub" }, all.Select(f => string.Format("{0}", f)).OrderBy(n => n));
            Assert.Equal(5, all["new.txt"].Size);
            Assert.Equal(2007, all["old.log"].CreateDate.Year);
            Assert.Equal(3L << 30, all["old.log"].Size);
            Assert.True(all["sub"].IsFolder);
            Assert.Equal("sub", ftp.ListDirectores().Single().Name);
            Assert.Equal(new[] { "new.txt", "old.log" }, ftp.ListFiles().Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("new.txt", all.Filter("\\.txt$").Single().Name);
            // The cutoff drops old.log, whose date lies before it, and keeps the two entries made
            // during the test.
            Assert.Equal(new[] { "new.txt", "sub" }, all.Filter(new DateTime(2010, 1, 1)).Select(f => f.Name).OrderBy(n => n));
            // Name and date filters combine: only "sub" both starts with s and passes the cutoff.
            Assert.Equal("sub", all.Filter("^s", new DateTime(2010, 1, 1)).Single().Name);
        }

        [Fact]
        public void UploadsDownloadsAndDeletes()
        {
            LYFtp ftp = Connect("transfer");
            // The local folder sits beside the server root, not inside it, so copy.bin appears
            // remotely only by upload; "down" is never created here, so Download must make it.
            string local = Root + "-local", source = Path.Combine(local, "source.bin"), dest = Path.Combine(local, "down", "copy.bin");
            Directory.CreateDirectory(local);
            byte[] data = new byte[3000];
            // A fixed seed gives the same 3000 bytes on each run.
            new Random(7).NextBytes(data);
            File.WriteAllBytes(source, data);
            long uploaded = 0, downloaded = 0;
            // Each handler keeps only the last reported position, which must equal the full 3000
            // bytes once a transfer ends.
            ftp.UploadProcess += (sender, e) => uploaded = e.Position;
            ftp.DownloadProcess += (sender, e) => downloaded = e.Position;

            ftp.Upload(source, "copy.bin");
            Assert.Equal(data, ftp.DownloadToBuffer("copy.bin"));
            Assert.Equal(3000, uploaded);
            Assert.Equal(3000, downloaded);

            ftp.Download("copy.bin", dest);
            Assert.Equal(data, File.ReadAllBytes(dest));
            // A missing remote file throws WebException, and the next check shows the existing
            // local copy is left intact.
            Assert.Throws<WebException>(() => ftp.Download("missing.bin", dest));
            Assert.Equal(data, File.ReadAllBytes(dest));
            // With false as the third argument, an existing destination makes Download throw
            // LYIOException.
            Assert.Throws<LYIOException>(() => ftp.Download("copy.bin", dest, false));
            // A missing local source throws too, and the remote copy.bin stays as it was.
            Assert.Throws<LYIOException>(() => ftp.Upload(source + ".gone", "copy.bin"));
            Assert.Equal(data, ftp.DownloadToBuffer("copy.bin"));

            ftp.Delete("copy.bin");
            // Deletion is checked on the server's own disk.
            Assert.False(File.Exists(Path.Combine(Root, "transfer", "copy.bin")));
        }

        [Fact]
        public void ReadsWindowsListingLines()
        {
            // Each entry starts from a folder path; the name parsed from the line is appended to
            // it to form FullName.
            LYFtpFileInfo folder = new LYFtpFileInfo("pub"), file = new LYFtpFileInfo("pub"), image = new LYFtpFileInfo("pub/images");
            // A <DIR> line marks a folder, and the rest of the line, spaces included, becomes the
            // name.
            folder.GetWindowsFileInfo("05-17-12  03:32PM       <DIR>          Directory for SDK's");
            file.GetWindowsFileInfo("05-17-12  03:29PM           1208121154 Soft-110403.rar");
            // 4208121154 exceeds Int32.MaxValue (2147483647), so sizes must be read as long.
            image.GetWindowsFileInfo("05-17-12  03:29PM           4208121154 image");

            Assert.True(folder.IsFolder);
            Assert.Equal("Directory for SDK's", folder.Name);
            Assert.False(file.IsFolder);
            Assert.Equal(1208121154, file.Size);
            // The two-digit year and the 12-hour PM time parse to a four-digit year and 15:29.
            Assert.Equal(new DateTime(2012, 5, 17, 15, 29, 0), file.CreateDate);
            Assert.Equal("pub/Soft-110403.rar", file.FullName);
            Assert.Equal(4208121154, image.Size);
            Assert.Equal("pub/images/image", image.FullName);
        }
    }
}
