/*
 * Extension methods on System.Drawing types: format lookup, conversion to bytes and to data-URI
 * base64 text and back, thin wrappers over LYImage's gray and zoom helpers, and reflection readers
 * for the native handles held inside Graphics, Font, Brush and Matrix. ToBase64 goes through
 * CreateBytes, which saves into a MemoryStream, and FromBase64 reverses it by parsing an optional
 * data-URI header. The wrappers cast the Image to Bitmap, so they throw InvalidCastException for
 * other Image types such as Metafile.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;

using OpenApi.IO;

namespace OpenApi.Imaging
{
    /// <summary>
    /// System.Drawing.Image类型的扩展包
    /// </summary>
    public static class LYImageExtension
    {
        /// <summary>
        /// 获取图像的格式
        /// </summary>
        /// <param name="image">图像</param>
        /// <returns>图像格式</returns>
        public static string GetImageFormat(this Image image)
        {
            // Scans the ImageFormat properties and keeps the string of the last one equal to
            // RawFormat, since the loop does not stop at a match. The result is empty when nothing
            // matches.
            string result = string.Empty;
            Type type = typeof(System.Drawing.Imaging.ImageFormat);
            ImageFormat format = image.RawFormat;
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo prop in properties)
            {
                // Only properties typed ImageFormat are read with a null target, which skips the
                // instance Guid property.
                if (prop.PropertyType == type) { 
                    object v = prop.GetValue(null, null);
                    if(format.Equals(v)) result = v.ToString();                    
                }
            }

            return result;
        }

        /// <summary>
        /// 将图像保存成一个字节流
        /// </summary>
        /// <param name="img">图像</param>
        /// <returns>图像字节流</returns>
        public static byte[] CreateBytes(this Image img)
        {
            // Defaults to GIF, whose 256-colour palette can lose colour detail.
            return img.CreateBytes(ImageFormat.Gif);
        }

        /// <summary>
        /// 将图像保存成一个字节流
        /// </summary>
        /// <param name="img">图像</param>
        /// <param name="format">保存的格式</param>
        /// <returns>图像字节流</returns>
        public static byte[] CreateBytes(this Image img, ImageFormat format)
        {
            byte[] result = new byte[0];

            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, format);
                // Save leaves the position at the end of the stream, so it is set back to 0 before
                // ReadAll.
                ms.Seek(0, SeekOrigin.Begin);

                result = ms.ReadAll();
            }

            return result;
        }

        /// <summary>
        /// 将图像保存为一个BASE64格式的文本
        /// </summary>
        /// <param name="img">图像</param>
        /// <returns>BASE64格式的文本</returns>
        public static string ToBase64(this Image img, ImageFormat format)
        {
            byte[] data = img.CreateBytes(format);
            // The MIME subtype is the format's ToString in lower case, so Png gives
            // "data:image/png;base64,...".
            return String.Format("data:image/{0};base64,{1}", format.ToString().ToLower(), Convert.ToBase64String(data));
        }

        /// <summary>
        /// 将图像保存为一个BASE64格式的文本
        /// </summary>
        /// <param name="img">图像</param>
        /// <returns>BASE64格式的文本</returns>
        public static string ToBase64(this Image img)
        {
            // Defaults to PNG, unlike the GIF default of CreateBytes.
            return img.ToBase64(ImageFormat.Png);
        }

        /// <summary>
        /// 从指定的BASE64文本构建一个图像
        /// </summary>
        /// <param name="img">图像</param>
        /// <param name="base64">BASE64格式的文本</param>
        public static Image FromBase64(this Image img, string base64)
        {
            // With a data-URI header, part 0 is the header and part 1 the payload; text with no
            // comma is used whole as base64.
            string[] datas = base64.Split(new char[] { ',' });
            ImageFormat format = ImageFormat.Png;
            string value = String.Empty;

            if (datas.Length > 1)
            {
                // The lazy group captures the subtype up to the first ';', for example "jpeg" from
                // "data:image/jpeg;base64".
                Regex reg = new Regex("data:image/(.+?);");
                Match match = reg.Match(datas[0]);

                if (match.Value != String.Empty)
                {
                    // The captured subtype, after Capitalize, is looked up as a static ImageFormat
                    // property name; an unknown name gives null and the Png default remains.
                    PropertyInfo prop = typeof(ImageFormat).GetProperty(match.Groups[1].Value.Capitalize());

                    if (prop != null)
                    {
                        format = (ImageFormat)prop.GetValue(null, null);
                    }
                }

                // Only the part after the first comma is decoded; anything after a second comma is
                // dropped.
                value = datas[1];
            }
            else
            {
                value = datas[0];
            }

            // Invalid base64 text throws a FormatException.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(value)));
        }

        /// <summary>
        /// 转灰色图像
        /// </summary>
        /// <param name="img">The img.</param>
        /// <returns></returns>
        public static Image CreateGrayImage(this Image image)
        {
            // Recolours the given image in place and returns it.
            return LYImage.CreateGrayImage((Bitmap)image);
        }

        /// <summary>
        /// 获取图片的大小位置
        /// </summary>
        /// <param name="img">图像</param>
        /// <returns>图像的大小位置</returns>
        public static RectangleF GetBounds(this Image image)
        {
            GraphicsUnit unit = GraphicsUnit.Pixel;
            // GetBounds writes into unit the unit it used, and that value is then discarded; for
            // bitmaps the rectangle is in pixels.
            return image.GetBounds(ref unit);
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="img">要缩放的图片</param>
        /// <param name="width">缩放的宽度</param>
        /// <param name="height">缩放的高度</param>
        /// <returns>缩放后的图片</returns>
        public static Image Zoom(this Image image, int width, int height)
        {
            return LYImage.Zoom((Bitmap)image, width, height);
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="img">要缩放的图片</param>
        /// <param name="sx">缩放的宽度比例</param>
        /// <param name="sy">缩放的高度比例</param>
        /// <returns>缩放后的图片</returns>
        public static Image Zoom(this Image image, float sx, float sy)
        {
            return LYImage.SZoom((Bitmap)image, sx, sy);
        }

        /// <summary>
        /// 获取一个 System.Drawing.Graphics 的 hGraphics 句柄
        /// </summary>
        /// <param name="g">The g.</param>
        /// <returns></returns>
        public static IntPtr ToHGraphics(this Graphics g)
        {
            // Reads the private native handle field by reflection. If the running System.Drawing
            // has no field of that name, GetField returns null and the next line throws
            // NullReferenceException. Font, Brush and Matrix below follow the same pattern.
            FieldInfo fi = typeof(Graphics).GetField("nativeGraphics", BindingFlags.Instance | BindingFlags.NonPublic);
            return (IntPtr)fi.GetValue(g);
        }

        /// <summary>
        /// 获取一个 System.Drawing.Font 的句柄
        /// </summary>
        /// <param name="font">The font.</param>
        /// <returns></returns>
        public static IntPtr ToHFont(this Font font)
        {
            FieldInfo fi = typeof(Font).GetField("nativeFont", BindingFlags.Instance | BindingFlags.NonPublic);
            return (IntPtr)fi.GetValue(font);
        }

        /// <summary>
        /// 获取一个 System.Drawing.Brush 的句柄
        /// </summary>
        /// <param name="brush">The brush.</param>
        /// <returns></returns>
        public static IntPtr ToHBrush(this Brush brush)
        {
            FieldInfo fi = typeof(Brush).GetField("nativeBrush", BindingFlags.Instance | BindingFlags.NonPublic);
            return (IntPtr)fi.GetValue(brush);
        }

        /// <summary>
        /// 获取一个 System.Drawing.Drawing2D.Matrix 的句柄
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        /// <returns></returns>
        public static IntPtr ToHMatrix(this System.Drawing.Drawing2D.Matrix matrix)
        {
          FieldInfo fi = typeof(System.Drawing.Drawing2D.Matrix).GetField("nativeMatrix", BindingFlags.Instance | BindingFlags.NonPublic);
          return (IntPtr)fi.GetValue(matrix);
        }
    }
}
