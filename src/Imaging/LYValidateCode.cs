/*
 * Draws a verification-code image: it creates a random alphanumeric code, derives one style per
 * character from a template style, then paints the background, optional curved noise lines and the
 * characters onto a bitmap. _CreateCodeStyle runs first because it yields both the code and the
 * per-character styles the drawing uses. One DrawCode form paints onto a bitmap of the given size;
 * the other measures the text on a 1×1 bitmap and sizes the image to it. The other overloads fill
 * in defaults: length 4, LYNamedStyle.ValidateCodeStyle, no rotation, no noise.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;


namespace OpenApi.Imaging
{
    /// <summary>
    /// 动态校验码
    /// </summary>
    public class LYValidateCode
    {
        /// <summary>
        /// Seeds a Random from four bytes of a cryptographic generator; it is used only for the
        /// code's characters.
        /// </summary>
        static Random _CreateCodeRandom()
        {
            byte[] seed = new byte[4];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(seed);

            // The mask clears the sign bit so the seed is non-negative: -1 becomes 2147483647.
            return new Random(BitConverter.ToInt32(seed, 0) & Int32.MaxValue);
        }

        static LYStyle[] _CreateCodeStyle(
            int length,
            LYStyle fontStyle,
            bool allowRotate,
            out string code
        )
        {
            // A second, default-seeded Random supplies colours, sizes and angles.
            Random random = new Random();

            code = _CreateCodeRandom().NextAlphanumeric(length);
            // One style per requested character; a length of 0 leaves the array empty and the
            // DrawCode methods fail when they read style[0].
            LYStyle[] style = new LYStyle[length];

            for (int i = 0; i < length; i++)
            {
                // Each character gets its own clone, so its colours, font and angle change without
                // touching the caller's template.
                style[i] = fontStyle.Clone();

                // A solid text blend gets ForeColor appended to its colour list; any other mode
                // gets three random colours appended, so characters differ in colour. Both append
                // after any colours the clone already holds.
                if (style[i].FontBlend.Mode == LYBlendMode.Solid)
                {
                    style[i].FontBlend.Colors.Add(style[i].ForeColor);
                }
                else
                {
                    //每个字符色都不同
                    for (int j = 0; j < 3; j++)
                    {
                        style[i].FontBlend.Colors.Add(LYColor.GetRandomColor(random));
                    }
                }

                float fontSize = fontStyle.Font.Size;

                // A template font size of 0 gives each character a random size from 12 to 19,
                // since Next excludes its upper bound.
                if (fontSize == 0.0f)
                    fontSize = random.Next(12, 20);

                // A new Font of the template's family and style at the chosen size replaces the
                // cloned font.
                style[i].Font = new Font(fontStyle.Font.FontFamily, fontSize, fontStyle.Font.Style);

                if (allowRotate)
                {
                    // With no template angle each character gets a random angle from 10 to 79;
                    // otherwise every character uses the template angle.
                    style[i].FontRotate = fontStyle.FontRotate == 0.0f ? random.Next(10, 80) : fontStyle.FontRotate;

                    // Angles above 45 become 45 minus the angle, a negative tilt: 60 becomes -15
                    // and 79 becomes -34, so random angles end up in 10..45 or -34..-1.
                    if (style[i].FontRotate > 45)
                    {
                        style[i].FontRotate = 45 - style[i].FontRotate;
                    }
                }

            }

            return style;
        }
        /// <summary>
        /// 绘制噪波
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="style"></param>
        static void _DrawNoise(Graphics g, RectangleF rect, LYStyle style)
        {
            Random r = new Random();
            // Three to five noise lines.
            int times = r.Next(3, 6);//干扰线条数

            // DrawBeziers needs 3n+1 points, and 6 × times + 1 = 3 × (2 × times) + 1 fits that,
            // giving 19, 25 or 31 points and 6, 8 or 10 joined curves.
            int count = 6 * times + 1;
            Point[] points = new Point[count];//绘制噪线（贝塞尔曲线）

            for (int i = 0; i < count; i++)
            {
                // Random whole-pixel positions inside rect, with its coordinates and size
                // truncated to int.
                points[i] = new Point((int)rect.X + r.Next((int)rect.Width), (int)rect.Y + r.Next((int)rect.Height));
            }

            g.SmoothingMode = style.SmoothingMode;

            // The pen uses the first colour in the given style's FontBlend list; both callers pass
            // the first character's style.
            using (Pen pen = new Pen(style.FontBlend.Colors[0]))
                g.DrawBeziers(pen, points);
        }
        /// <summary>
        /// 制作校验码
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="size">图片大小</param>
        /// <param name="fontStyle">校验码样式</param>
        /// <param name="allowRotate">是否旋转每个字符</param>
        /// <param name="allowNoise">是否干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            Size size,
            LYStyle fontStyle,
            bool allowRotate,
            bool allowNoise,
            out string code
        )
        {
            // The image keeps the requested size whatever the text needs; the background comes
            // from the first character's style, which holds the template's background colour.
            LYStyle[] style = _CreateCodeStyle(length, fontStyle, allowRotate, out code);

            Bitmap image = new Bitmap(size.Width, size.Height);

            LYGraphics g = LYGraphics.FromImage(image);

            g.Graphics.Clear(style[0].BackgroundColor);

            if (allowNoise)
                _DrawNoise(g.Graphics, new Rectangle(0, 0, size.Width, size.Height), style[0]);

            // Characters are drawn from the top-left corner after the noise, so they lie over it.
            g.DrawWord(code, 0, 0, style);
            g.Dispose();

            return image;
        }

        /// <summary>
        /// 制作校验码
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="size">图片大小</param>
        /// <param name="fontStyle">校验码样式</param>
        /// <param name="allowNoise">是否干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            Size size,
            LYStyle fontStyle,
            bool allowNoise,
            out string code
        )
        {
            // Characters are not rotated.
            return DrawCode(length, size, fontStyle, false, allowNoise, out code);
        }


        /// <summary>
        /// 制作校验码
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="size">图片大小</param>
        /// <param name="allowNoise">是否干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            Size size,
            bool allowNoise,
            out string code
        )
        {
            return DrawCode(length, size, LYNamedStyle.ValidateCodeStyle, allowNoise, out code);
        }

        /// <summary>
        /// 制作校验码
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="size">图片大小</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            Size size,
            out string code
        )
        {
            return DrawCode(length, size, LYNamedStyle.ValidateCodeStyle, false, out code);
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="size">图片大小</param>
        /// <param name="allowNoise">是否有干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            Size size,
            bool allowNoise,
            out string code
        )
        {
            return DrawCode(4, size, LYNamedStyle.ValidateCodeStyle, allowNoise, out code);
        }


        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="size">图片大小</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            Size size,
            out string code
        )
        {
            return DrawCode(4, size, LYNamedStyle.ValidateCodeStyle, false, out code);
        }


        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="fontStyle">校验码样式</param>
        /// <param name="allowRotate">是否旋转每个字符</param>
        /// <param name="allowNoise">是否有干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            LYStyle fontStyle,
            bool allowRotate,
            bool allowNoise,
            out string code
        )
        {
            // Same code and style generation as the fixed-size form, but the image size comes from
            // measuring the code.
            LYStyle[] style = _CreateCodeStyle(length, fontStyle, allowRotate, out code);

            // The 1×1 bitmap only provides a graphics context for MeasureWordRange; both are
            // disposed before the real image is made.
            Bitmap measure = new Bitmap(1, 1);
            LYGraphics g = LYGraphics.FromImage(measure);

            RectangleF rect = g.MeasureWordRange(code, style);
            g.Dispose();
            measure.Dispose();

            // The measured size is truncated to whole pixels, so 52.8 × 20.4 gives a 52 × 20
            // image.
            Bitmap image = new Bitmap((int)rect.Width, (int)rect.Height);

            g = LYGraphics.FromImage(image);

            // Cleared with the template's background, the same colour each per-character clone
            // holds.
            g.Graphics.Clear(fontStyle.BackgroundColor);

            // Noise points spread over the measured rectangle, including its X and Y offset.
            if (allowNoise)
                _DrawNoise(g.Graphics, rect, style[0]);

            g.DrawWord(code, new PointF(0, 0), style);
            g.Dispose();

            return image;
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="fontStyle">校验码样式</param>
        /// <param name="allowNoise">是否有干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            LYStyle fontStyle,
            bool allowNoise,
            out string code
        )
        {
            return DrawCode(length, fontStyle, false, allowNoise, out code);
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Font.Size + fontStyle.Border.Width * 2
        /// Height=fontStyle.Font.Size + fontStyle.Border.Width * 2
        /// </remarks>
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="allowNoise">是否有干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            bool allowNoise,
            out string code
        )
        {
            return DrawCode(length, LYNamedStyle.ValidateCodeStyle, allowNoise, out code);
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="length">校验码长度</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            int length,
            out string code
        )
        {
            return DrawCode(length, LYNamedStyle.ValidateCodeStyle, false, out code);
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="allowNoise">是否有干扰</param>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            bool allowNoise,
            out string code
        )
        {
            return DrawCode(4, LYNamedStyle.ValidateCodeStyle, allowNoise, out code);
        }

        /// <summary>
        /// 制作校验码
        /// <remarks>
        /// Width=code.length * fontStyle.Border.Width 
        /// Height=maxFontSize+fontStyle.Border.Width 
        /// </remarks>
        /// </summary>
        /// <param name="code">输出生成的校验码</param>
        public static Bitmap DrawCode(
            out string code
        )
        {
            return DrawCode(4, LYNamedStyle.ValidateCodeStyle, false, out code);
        }
    }

}
