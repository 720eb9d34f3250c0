/*
 * Carries input/output error messages for the library, with factory methods that build the message
 * for a path that already exists or is missing.
 */
namespace OpenApi.IO
{
    /// <summary>
    /// 输入输出操作异常类
    /// </summary>
    public class LYIOException : LYException
    {
        public LYIOException(string message)
            : base(message)
        { }

        public static LYIOException FileExists(string path)
        {
            return new LYIOException(string.Format("文件{0}已存在！", path));
        }

        public static LYIOException FileNotExists(string path)
        {
            return new LYIOException(string.Format("文件{0}不存在！", path));
        }
    }
}
