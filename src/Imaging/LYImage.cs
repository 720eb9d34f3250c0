/*
 * Wraps a System.Drawing bitmap and offers static helpers that size, crop, recolour, merge and
 * thumbnail images. Instance members read the wrapped _Image and pass it on as is to the static
 * overloads, so that field is the only state they share; Size and Format fall back to 0x0 and null
 * when it is null. The size helpers only compute numbers, while Zoom, Clipping, HorizontalMerge
 * and the thumbnail methods build new bitmaps. The gray and transparency methods redraw through a
 * colour matrix onto the image passed in and return that same object. Thumbnails are written to a
 * file only when a name is given.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using OpenApi.IO;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 图像处理工具类 (DrawingUtils)
    /// </summary>
    public class LYImage
    {
        /// <summary>
        /// The only instance state: set once by a constructor and read by every instance member.
        /// </summary>
        private Bitmap _Image;

        /// <summary>
        /// 图片尺寸大小
        /// </summary>
        public Size Size
        {
            get
            {
                return _Image == null ? new Size(0, 0) : _Image.Size;
            }
        }

        /// <summary>
        /// 图片格式
        /// </summary>
        public ImageFormat Format
        {
            get
            {
                // RawFormat is the format the bitmap was decoded from; GetFormat compares the
                // ImageFormat properties against this value.
                return _Image == null ? null : _Image.RawFormat;
            }
        }

        /// <summary>
        /// Decodes the bitmap at construction; a stream that holds no readable image makes the
        /// Bitmap constructor throw ArgumentException.
        /// </summary>
        public LYImage(Stream stream)
        {
            _Image = new System.Drawing.Bitmap(stream);
        }

        /// <summary>
        /// Keeps the given bitmap by reference, so changes made through either holder show in both.
        /// A null image is accepted and then reported as size 0x0.
        /// </summary>
        public LYImage(Bitmap image)
        {
            _Image = image;
        }

        /// <summary>
        /// 圖片裁剪
        /// </summary>
        /// <param name="image">裁剪的圖片</param>
        /// <param name="size">裁剪區域(寬，高)</param>
        /// <param name="align">裁剪優先位置</param>
        /// <returns>新的圖片</returns>
        private static RectangleF _GetClipRectangle(System.Drawing.Bitmap image, SizeF size, ContentAlignment align)
        {
            // Builds the source rectangle for a crop. On each axis the requested length is clamped
            // to the image, and the offset comes from the alignment's name: its suffix (Left,
            // Center, Right) sets X and its prefix (Top, Middle, Bottom) sets Y. Example: a
            // 300x200 image, size 100x100 and MiddleRight give X = 200, Y = 50, 100x100.
            RectangleF clipRect = new Rectangle();

            // When the request is wider than the image, the whole width from 0 is used and the
            // alignment is ignored on this axis.
            if (size.Width > image.Width)
            {
                clipRect.X = 0;
                clipRect.Width = image.Width;
            }
            else
            {
                clipRect.Width = size.Width;

                if (align.ToString().EndsWith("Left")) clipRect.X = 0;
                // Center takes half the spare width; for width 300 and a request of 100 this gives
                // X = 100.
                if (align.ToString().EndsWith("Center")) clipRect.X = (image.Width - size.Width) / 2;
                if (align.ToString().EndsWith("Right")) clipRect.X = image.Width - size.Width;
            }

            // Same rule for the vertical axis: a taller request uses the full height from Y = 0.
            if (size.Height > image.Height)
            {
                clipRect.Y = 0;
                clipRect.Height = image.Height;
            }
            else
            {
                clipRect.Height = size.Height;

                if (align.ToString().StartsWith("Top")) clipRect.Y = 0;
                if (align.ToString().StartsWith("Middle")) clipRect.Y = (image.Height - size.Height) / 2;
                if (align.ToString().StartsWith("Bottom")) clipRect.Y = image.Height - size.Height;
            }

            return clipRect;
        }

        /// <summary>
        /// Redraws the image onto itself through the matrix and returns the same instance, so the
        /// caller's image is changed in place. Graphics.FromImage throws for images with an indexed
        /// pixel format, so such images cannot be recoloured here.
        /// </summary>
        private static Image _CreateColorImage(Image image, ColorMatrix matrix)
        {
            if (image == null) throw new ArgumentNullException("image");

            Graphics gp = Graphics.FromImage(image);
            // The new pixels replace the old ones instead of being blended over them.
            gp.CompositingMode = CompositingMode.SourceCopy;
            ImageAttributes attributes = new ImageAttributes();

            // No colour key is set, so no colour is keyed out; only the matrix changes the pixels.
            attributes.ClearColorKey();
            attributes.SetColorMatrix(matrix);

            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);

            // Source and destination are the same full rectangle in pixels, so every pixel is
            // rewritten once at its own place.
            gp.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);

            return image;
        }

        /// <summary>
        /// 计算图片在旋转后占据的大小
        /// </summary>
        /// <param name="radian">旋转弧度</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        /// <returns>旋转后图片占据的大小</returns>
        public static SizeF GetRotateSize(double radian, float width, float height)
        {
            SizeF newSize = new SizeF();

            // Bounding box of a width x height rectangle rotated by radian: each side projects
            // onto both axes through |cos| and |sin|. Example: 100x50 at pi/2 gives 50x100, and at
            // pi/4 both sides are about 106.1.
            newSize.Width = width * (float)Math.Abs(Math.Cos(radian)) + height * (float)Math.Abs(Math.Sin(radian));
            newSize.Height = width * (float)Math.Abs(Math.Sin(radian)) + height * (float)Math.Abs(Math.Cos(radian));

            return newSize;
        }

        /// <summary>
        /// 计算图片在旋转后占据的大小,度为单位
        /// </summary>
        /// <param name="degree">旋转的度</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        /// <returns>旋转后图片占据的大小</returns>
        public static SizeF GetRotateSize(System.Int32 degree, float width, float height)
        {
            // The 180F keeps the division in float, so 45 gives 0.25 and not 0; the result is then
            // multiplied by 3.14, so 90 becomes 1.57 radians.
            return GetRotateSize(degree / 180F * 3.14F, width, height);
        }
        
        /// <summary>
        /// 获取指定倍数后的图像大小
        /// </summary>
        /// <param name="width">原图像高度</param>
        /// <param name="height">原图像宽度</param>
        /// <param name="multiple">缩放的倍数</param>
        /// <returns></returns>
        public static SizeF GetZoomSize(int width, int height, double multiple)
        {
            // Each side is multiplied and truncated toward zero to int before widening to SizeF,
            // so the result always holds whole numbers; for example 333x100 times 0.5 gives
            // 166x50.
            return new Size() { Width = (int)(width * multiple), Height = (int)(height * multiple) };
        }

        /// <summary>
        /// 获取指定图像最大大小后的图像大小
        /// </summary>
        /// <param name="width">原图像高度</param>
        /// <param name="height">原图像宽度</param>
        /// <param name="maxWidth">新图像高度的最大长度值</param>
        /// <param name="maxHeight">新图像宽度的最大长度值</param>
        /// <returns>获得在符合图像比例情况下的最大图像大小</returns>
        public static SizeF GetZoomSize(int width, int height, int maxWidth, int maxHeight)
        {
            // 根据最大值获得缩放的宽高比
            double wm = (double)maxWidth / width;
            double hm = (double)maxHeight / height;

            // The smaller ratio keeps the aspect ratio while meeting both limits: 400x200 into
            // 100x100 gives ratios 0.25 and 0.5, so 100x50. When both limits exceed the image the
            // ratio is above 1 and the size grows.
            double m = Math.Min(wm, hm);

            return GetZoomSize(width, height, m);
        }

        /// <summary>
        /// 获取指定倍数后的图像大小
        /// </summary>
        /// <param name="image">原图像</param>
        /// <param name="multiple">缩放的倍数</param>
        /// <returns></returns>
        public static SizeF GetZoomSize(System.Drawing.Bitmap image, double multiple)
        {
            return GetZoomSize(image.Width, image.Height, multiple);
        }

        /// <summary>
        /// 获取指定高宽最大长度情况下图片大小
        /// </summary>
        /// <param name="image">原图像</param>
        /// <param name="maxWidth">新图像高度的最大长度值</param>
        /// <param name="maxHeight">新图像宽度的最大长度值</param>
        /// <returns>获得在符合图像比例情况下的最大图像大小</returns>
        public static SizeF GetZoomSize(System.Drawing.Bitmap image, int maxWidth, int maxHeight)
        {
            return GetZoomSize(image.Width, image.Height, maxWidth, maxHeight);
        }

        /// <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="image">图像</param>
        /// <param name="width">新图像的宽</param>
        /// <param name="height">新图像的高</param>
        public static System.Drawing.Bitmap Zoom(System.Drawing.Bitmap image, float width, float height)
        {
            // The float sizes are truncated to int, and the Bitmap(Image, int, int) constructor
            // draws the image stretched to that size. A width or height of zero makes it throw
            // ArgumentException.
            return new Bitmap(image, (int)width, (int)height);
        }

        /// <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="sx">缩放的比例(按宽)</param>
        /// <param name="sy">缩放的比例(按高)</param>
        public static System.Drawing.Bitmap SZoom(System.Drawing.Bitmap image, float sx, float sy)
        {
            // 新图像的宽
            float width = image.Width * sx;

            // 新图像的高
            float height = image.Height * sy;

            // For example, a 200x100 image with sx 0.5 and sy 2 becomes 100x200.
            return Zoom(image, width, height);
        }

        /// <summary>
        /// 裁剪图片大小
        /// </summary>
        /// <param name="image">要裁剪的图片</param>
        /// <param name="path">裁剪区域(图形)</param>
        /// <param name="align">裁剪优先位置</param>
        /// <returns>裁剪后的图片</returns>
        public static System.Drawing.Bitmap Clipping(System.Drawing.Bitmap image, System.Drawing.Drawing2D.GraphicsPath path, ContentAlignment align)
        {
            // Only the path's bounding box sets the crop size; the path's own shape acts later,
            // through the clip region.
            RectangleF rect = LYPath.ToRectangle(path);

            // When the box is larger than the image on both axes, the input bitmap itself is
            // returned and not a copy. When it is larger on only one axis the crop still goes
            // ahead, clamped by _GetClipRectangle.
            if (rect.Width > image.Width && rect.Height > image.Height) return image;

            // The crop has the size of the path's box, and the new bitmap's origin stands for the
            // box's top-left corner. Example: a 50x40 box at (10,20) gives 50x40.
            Region region = new Region(path);
            region.Translate(-rect.X, -rect.Y);
            // From here rect is the source rectangle inside the image, placed by align. Its size
            // equals the box size unless it was clamped.
            rect = _GetClipRectangle(image, rect.Size, align);

            // The output has the clamped size, truncated to int.
            Bitmap bitmap = new Bitmap((int)rect.Width, (int)rect.Height);

            LYGraphics gp = LYGraphics.FromImage(bitmap);

            // Intersecting with the translated region limits drawing to the path's shape; pixels
            // outside it keep the new bitmap's initial value.
            gp.Graphics.SetClip(region, CombineMode.Intersect);
            // Copies the aligned source rectangle to (0,0) in pixels, so it lines up with the
            // region, whose origin was moved to the box's top-left.
            gp.Graphics.DrawImage(image, 0, 0, rect, GraphicsUnit.Pixel);
            gp.Dispose();
            region.Dispose();

            return bitmap;
        }

        /// <summary>
        /// 创建灰色的图片
        /// </summary>
        /// <param name="image">要创建成灰色的图片</param>
        /// <returns>灰色的图片</returns>
        public static Image CreateGrayImage(Image image)
        {
            // R, G and B each receive the same weighted sum of the input channels plus the
            // constant in the last row, so the three channels come out equal and the pixel is
            // gray. Alpha passes through unchanged.
            ColorMatrix matrix = new ColorMatrix(new float[][]
                                                 {
                                                     new float[] {  0.2125F, 0.2125F, 0.2125F, 0, 0 },
                                                     new float[] {  0.2577F, 0.2577F, 0.2577F, 0, 0 },
                                                     new float[] {  0.0361F, 0.0361F, 0.0361F, 0, 0 },
                                                     new float[] {  0,       0,       0,       1, 0 },
                                                     new float[] {  0.38F,   0.38F,   0.38F,   0, 1 }
                                                 });

            // The input image itself is recoloured and returned.
            return _CreateColorImage(image, matrix);
        }

        /// <summary>
        /// 创建灰色的图片
        /// </summary>
        /// <param name="imageFileName">文件名</param>
        /// <returns>灰色的图片</returns>
        public static Image CreateGrayImage(string imageFileName)
        {
            // Image.FromFile keeps the file locked until the image is disposed; the loaded image
            // is recoloured and returned.
            return CreateGrayImage(Image.FromFile(imageFileName));
        }

        /// <summary>
        /// 创建透明的图片
        /// </summary>
        /// <param name="image">图片</param>
        /// <param name="opacity">透明度</param>
        /// <returns>透明的图片</returns>
        public static Image CreateTransparentImage(Image image, float opacity)
        {
            // The identity matrix except for the alpha scale: each pixel's alpha is multiplied by
            // opacity, so 0.5 halves it and 1 leaves it as it was. Because the draw uses
            // SourceCopy on the same image, the scaled alpha replaces the old one instead of being
            // blended with it.
            ColorMatrix matrix = new ColorMatrix(new float[][]
                                                 {
                                                     new float[] { 1, 0, 0, 0, 0 },
                                                     new float[] { 0, 1, 0, 0, 0 },
                                                     new float[] { 0, 0, 1, 0, 0 },
                                                     new float[] { 0, 0, 0, opacity, 0 },
                                                     new float[] { 0, 0, 0, 0, 1 }
                                                 });

            return _CreateColorImage(image, matrix);
        }

        /// <summary>
        /// 创建透明的图片
        /// </summary>
        /// <param name="imageFileName">文件名</param>
        /// <returns>透明的图片</returns>
        public static Image CreateTransparentImage(string imageFileName, float opacity)
        {
            return CreateTransparentImage(Image.FromFile(imageFileName), opacity);
        }

        /// <summary>
        /// 横向合并图片
        /// </summary>
        /// <param name="align">对齐方式</param>
        /// <param name="images">要合并的图片</param>
        /// <returns>合并之后的图片</returns>
        public static Image HorizontalMerge(StringAlignment align, params Image[] images)
        {
            // The canvas is as wide as all images together and as tall as the tallest; for example
            // 30x10 and 20x40 give 50x40.
            int width = 0, height = 0;

            // An empty array leaves the size at 0x0, which the Bitmap constructor rejects with
            // ArgumentException.
            foreach (Image image in images)
            {
                width += image.Width;
                if (image.Height > height) height = image.Height;
            }

            Bitmap result = new Bitmap(width, height);

            using (Graphics gp = Graphics.FromImage(result))
            {
                gp.Clear(Color.Transparent);

                int x = 0, y = 0;

                // Images are drawn left to right in array order, with x advancing by each image's
                // width.
                foreach (Image image in images)
                {
                    // Vertical placement: Near puts the image at the top, Far at the bottom, and
                    // Center halfway down using integer division (a 10-pixel image on a 40-pixel
                    // canvas gets y = 15).
                    switch (align)
                    {
                        case StringAlignment.Near:
                            y = 0;
                            break;

                        case StringAlignment.Center:
                            y = (height - image.Height) / 2;
                            break;

                        case StringAlignment.Far:
                            y = height - image.Height;
                            break;
                    }

                    // DrawImage(image, x, y) draws at the image's physical size, which it takes
                    // from the image's resolution, so an image whose DPI differs from the canvas
                    // can appear larger or smaller than its pixel size.
                    gp.DrawImage(image, x, y);

                    x += image.Width;
                }
            }

            result.MakeTransparent();

            return result;
        }

        /// <summary>
        /// 获取图振的格式
        /// </summary>
        /// <returns>图像格式</returns>
        public string GetFormat()
        {
            // Returns the name of the static ImageFormat property equal to Format, such as "Png",
            // or an empty string when none matches. Only properties whose type name equals
            // Format's type name are read, which skips properties of other types such as Guid.
            // With no wrapped image Format is null, and the loop throws NullReferenceException.
            string result = string.Empty;

            foreach (System.Reflection.PropertyInfo pi in typeof(ImageFormat).GetProperties())
            {
                if (pi.PropertyType.Name == this.Format.GetType().Name)
                {
                    ImageFormat format = (ImageFormat)pi.GetValue(null, null);

                    if (Format.Equals(format))
                    {
                        result = pi.Name;
                        // Stops at the first match.
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取指定倍数后的图像大小
        /// </summary>
        /// <param name="multiple">缩放的倍数</param>
        /// <returns></returns>
        public SizeF GetZoomSize(double multiple)
        {
            return LYImage.GetZoomSize(_Image, multiple);
        }

        /// <summary>
        /// 获取指定高宽最大长度情况下图片大小
        /// </summary>
        /// <param name="maxWidth">新图像高度的最大长度值</param>
        /// <param name="maxHeight">新图像宽度的最大长度值</param>
        /// <returns>获得在符合图像比例情况下的最大图像大小</returns>
        public SizeF GetZoomSize(int maxWidth, int maxHeight)
        {
            return LYImage.GetZoomSize(_Image, maxWidth, maxHeight);
        }

        // <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="width">新图像的宽</param>
        /// <param name="height">新图像的高</param>
        public Bitmap Zoom(int width, int height)
        {
            // The int sizes widen to float for the static overload.
            return LYImage.Zoom(_Image, width, height);
        }

        /// <summary>
        /// 缩放图像
        /// </summary>
        /// <param name="sx">缩放的比例(按宽)</param>
        /// <param name="sy">缩放的比例(按高)</param>
        public Bitmap Zoom(float sx, float sy)
        {
            // Overloads are chosen by argument type: Zoom(2, 3) makes a 2x3-pixel image, while
            // Zoom(2f, 3f) scales the width by 2 and the height by 3.
            return LYImage.SZoom(_Image, sx, sy);
        }

        public Bitmap CreateThumbnailImage(int width, int height, string name)
        {
            return CreateThumbnailImage(_Image, width, height, name);
        }

        public Bitmap CreateThumbnailImage(int width, int height, string name, bool isHightQuality)
        {
            // The high-quality path resamples with Graphics; the other path uses
            // GetThumbnailImage.
            if (isHightQuality) return CreateHightQualityThumbnailImage(_Image, width, height, name);
            return CreateThumbnailImage(_Image, width, height, name);
        }

        /// <summary>
        /// 将一个图像转换成合适的大小
        /// </summary>
        /// <param name="image">要转换的图片</param>
        /// <param name="width">转换后图片的宽度</param>
        /// <param name="height">转换后图片的高度</param>
        /// <param name="name">输出流,默认只是生成图像,未输出图像到流</param>
        /// <returns>转换后的图片(注:当界面与该输出流绑定后,该图片将不能再被读取)</returns>
        public static Bitmap CreateThumbnailImage(System.IO.Stream stream, int width, int height, string name)
        {
            // GDI+ may read from the stream for as long as the bitmap is in use, so the stream has
            // to stay open while the result is used.
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream);
            return CreateThumbnailImage(image, width, height, name);
        }

        /// <summary>
        /// 将一个图像转换成合适的大小
        /// </summary>
        /// <param name="image">要转换的图片</param>
        /// <param name="width">转换后图片的宽度</param>
        /// <param name="height">转换后图片的高度</param>
        /// <param name="name">输出流,默认只是生成图像,未输出图像到流</param>
        /// <returns>转换后的图片(注:当界面与该输出流绑定后,该图片将不能再被读取)</returns>
        public static Bitmap CreateThumbnailImage(Bitmap image, int width, int height, string name)
        {
            // Scales to exactly width x height with no aspect correction. The abort callback
            // always returns false, and the callback data is IntPtr.Zero. If the image carries an
            // embedded thumbnail, GDI+ may scale that thumbnail instead of the full image.
            System.Drawing.Bitmap result = (System.Drawing.Bitmap)image.GetThumbnailImage(width, height, () => false, System.IntPtr.Zero);
            
            // A file is written only for a non-empty name, in the source's RawFormat; Save
            // overwrites any existing file.
            if (!String.IsNullOrEmpty(name)) result.Save(name, image.RawFormat);

            return result;
        }

        /// <summary>
        /// 创建高质量的缩略图
        /// </summary>
        /// <param name="image">要转换的图片</param>
        /// <param name="width">转换后图片的宽度</param>
        /// <param name="height">转换后图片的高度</param>
        /// <returns>转换后的图片</returns>
        public static Bitmap CreateHightQualityThumbnailImage(System.IO.Stream stream, int width, int height, string name)
        {
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream);
            return CreateHightQualityThumbnailImage(image, width, height, name);
        }

        /// <summary>
        /// 创建高质量的缩略图
        /// </summary>
        /// <param name="image">要转换的图片</param>
        /// <param name="width">转换后图片的宽度</param>
        /// <param name="height">转换后图片的高度</param>
        /// <returns>转换后的图片</returns>
        public static System.Drawing.Bitmap CreateHightQualityThumbnailImage(Bitmap image, int width, int height, string name)
        {
            // A new bitmap of exactly the requested size; the aspect ratio is not kept, so 400x200
            // into 100x100 is squeezed horizontally.
            Bitmap result = new Bitmap(width, height);

            Graphics g = Graphics.FromImage(result);

            // High interpolation and high-quality smoothing give better resampling at the cost of
            // speed.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Clearing to transparent first keeps any area the drawn image does not cover
            // transparent.
            g.Clear(System.Drawing.Color.Transparent);
            // The whole source, in pixels, is stretched to fill the destination rectangle.
            g.DrawImage(image, new System.Drawing.Rectangle(0, 0, width, height), new System.Drawing.Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);

            if (!String.IsNullOrEmpty(name)) result.Save(name, image.RawFormat);

            return result;
        }
    }
}
