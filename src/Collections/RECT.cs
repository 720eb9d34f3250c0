/*
 * Holds a native rectangle as four edges in the order Windows expects, and converts it to a
 * Rectangle whose width is Right minus Left.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace OpenApi.Collections
{
    /// <summary>
    /// Windows API 使用的矩形结构(左、上、右、下)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// 转换为 Rectangle
        /// </summary>
        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }
    }
}
