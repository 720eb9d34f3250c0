/*
 * An exception for image errors that carries an optional Name (empty unless one is given); its
 * static factories build it with fixed messages for a wrong image format or a file that is not an
 * icon.
 */
using System;

namespace OpenApi.Imaging
{
    public class LYImageException : Exception
    {
        public string Name { get; private set; }

        public LYImageException(string message) : base(message) { this.Name = string.Empty; }

        public LYImageException(string name, string message) : base(message) { this.Name = name; }

        public static LYImageException ImageFormatError(string name) { return new LYImageException(name, "图像格式错误！");}

        public static LYImageException ImageFormatError() { return LYImageException.ImageFormatError(string.Empty); }

        public static LYImageException IsNotIcon(string name) { return new LYImageException(name, "文件不是一个图标文件！"); }
    }
}
