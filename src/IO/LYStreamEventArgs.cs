/*
 * Reports stream progress as bytes done out of a total, so a handler can compute a fraction:
 * Position 512 of Length 2048 is 25 percent.
 */
using System;

namespace OpenApi.IO
{
    /// <summary>
    /// 流读写过程事件参数
    /// </summary>
    public class LYStreamEventArgs : EventArgs
    {
        /// <summary>
        /// 获取已处理的字节数。
        /// </summary>
        public long Position { get; private set; }
        /// <summary>
        /// 获取流的总字节数。
        /// </summary>
        public long Length { get; private set; }

        public LYStreamEventArgs(long position, long length)
        {
            this.Position = position;
            this.Length = length;
        }
    }
}
