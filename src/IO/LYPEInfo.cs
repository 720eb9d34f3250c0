/*
 * Copies four file-type flags (DLL, executable, 32-bit, 64-bit) from an LYPEFile opened on the
 * given path, disposing it at once.
 */
namespace OpenApi.IO
{
    public class LYPEInfo
    {
        public bool IsDLL { get; private set; }
        public bool IsExecute { get; private set; }
        public bool Is32Bit { get; private set; }
        public bool Is64Bit { get; private set; }

        public LYPEInfo(string fileName)
        {
            try
            {
                using (LYPEFile info = new LYPEFile(fileName))
                {
                    IsDLL = info.IsDLL;
                    IsExecute = info.IsExecute;
                    Is32Bit = info.Is32Bit;
                    Is64Bit = info.Is64Bit;
                }
            }
            catch
            {
                // Any exception leaves all four flags false, the same as a file matching none of
                // them.
                IsDLL = false;
                IsExecute = false;
                Is32Bit = false;
                Is64Bit = false;
            }
        }
    }
}
