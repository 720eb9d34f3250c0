/*
 * Contract for downloading a path into a byte array or to a file.
 */
namespace OpenApi.Net
{
    public interface ILYDownload
    {
        byte[] DownloadToBuffer(string path);

        void Download(string path, string destFile, bool overlay);

        void Download(string path, string destFile);
    }
}
