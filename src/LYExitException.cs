/*
 * Its message is fixed, so every instance carries the same ErrorCode.
 */
namespace OpenApi
{
    /// <summary>
    /// 退出循环异常
    /// </summary>
    public class LYExitException : LYException
    {
        public LYExitException()
            : base("退出循环")
        { }
    }
}
