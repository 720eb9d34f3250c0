/*
 * Wraps a GDI+ Graphics so that callers can draw styled shapes, text and images with one call
 * each. Shapes are drawn in a fixed order: fill first, then the border, then for a Double border a
 * lighter border 1 pixel inside, then any background image inset one more pixel; each shape method
 * returns its outer path. Text is measured by MeasureTextRange into an offset and a rotated size,
 * then moved to the requested point. "Word" drawing places characters one by one, either through
 * DrawText or through GdipDrawDriverString with per-glyph positions from _GetPositions. The static
 * helpers measure on a caller's Graphics and render into a new bitmap of the measured size.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using OpenApi.API;

namespace OpenApi.Imaging
{
    public class LYGraphics : IDisposable
    {
        #region 属性/构造

        /// <summary>
        /// The wrapped surface that every drawing method uses. Dispose disposes it, so an instance
        /// owns whatever Graphics it was given.
        /// </summary>
        public Graphics Graphics { get; private set; }

        /// <summary>
        /// Wraps g without copying it; disposing this wrapper also disposes g.
        /// </summary>
        public LYGraphics(Graphics g)
        {
            this.Graphics = g;
        }

        /// <summary>
        /// The new Graphics is owned by the returned wrapper and is released by its Dispose.
        /// </summary>
        public static LYGraphics FromHwnd(IntPtr hwnd)
        {
            return new LYGraphics(Graphics.FromHwnd(hwnd));
        }

        public static LYGraphics FromImage(Image image)
        {
            return new LYGraphics(Graphics.FromImage(image));
        }

        #region DrawTextToImage/DrawWordToImage
        /// <summary>
        /// The caller's g is used only for measuring and is never disposed here. The bitmap is
        /// point plus the measured size, truncated to int, so point acts as a top-left margin. The
        /// drawing rectangle is the measured offset moved by point.
        /// </summary>
        public static Bitmap DrawTextToImage(Graphics g, string text, PointF point, LYStyle style)
        {
            LYGraphics gr = new LYGraphics(g);
            RectangleF rect = gr.MeasureTextRange(text, style);
            Bitmap image = new Bitmap((int)(point.X + rect.Width), (int)(point.Y + rect.Height));
            RectangleF textRect = rect;
            textRect.Offset(point);
            // Drawing goes to a Graphics over the new bitmap, not to the caller's surface; image_g
            // disposes that Graphics after drawing.
            g = Graphics.FromImage(image);
            LYGraphics image_g = new LYGraphics(g);
            image_g.DrawText(text, textRect, style);
            image_g.Dispose();
            return image;
        }

        /// <summary>
        /// Single-style variant: _GetPositions, reached through MeasureWordRange, yields both the
        /// glyph positions and the total range, which DrawWord reuses so that nothing is measured
        /// twice.
        /// </summary>
        public static Bitmap DrawWordToImage(Graphics g, string text, PointF point, LYStyle style)
        {
            LYGraphics gr = new LYGraphics(g);
            PointF[] positions = new PointF[text.Length];
            RectangleF rect = gr.MeasureWordRange(text, point, style, ref positions);
            Bitmap image = new Bitmap((int)(point.X + rect.Width), (int)(point.Y + rect.Height));
            g = Graphics.FromImage(image);
            LYGraphics image_g = new LYGraphics(g);
            image_g.DrawWord(text, point, positions, rect, style);
            image_g.Dispose();
            return image;
        }

        /// <summary>
        /// Per-character styles variant. The bitmap is sized to the measured range alone, without
        /// adding point, unlike the other two helpers.
        /// </summary>
        public static Bitmap DrawWordToImage(Graphics g, string text, PointF point, LYStyle[] styles)
        {
            LYGraphics gr = new LYGraphics(g);
            RectangleF rect = gr.MeasureWordRange(text, styles);
            Bitmap image = new Bitmap((int)rect.Width, (int)rect.Height);
            g = Graphics.FromImage(image);
            LYGraphics image_g = new LYGraphics(g);
            image_g.DrawWord(text, point, styles);
            image_g.Dispose();
            return image;
        } 
        #endregion

        #endregion

        #region 绘制方法

        /// <summary>
        /// Strokes the path with the line style's color, width and dash pattern; the pen is
        /// disposed straight after.
        /// </summary>
        void _DrawBorder(GraphicsPath path, LYLineStyle style)
        {
            using (Pen pen = new Pen(style.Color, style.Size))
            {
                pen.DashStyle = style.DashStyle;
                this.Graphics.DrawPath(pen, path);
            }
        }

        void _Fill(GraphicsPath path, LYStyle style)
        {
            // In Solid mode an empty or transparent background skips the fill entirely, so only
            // the border shows.
            if (style.FillBlend.Mode == LYBlendMode.Solid)
            {
                if (!style.BackgroundColor.IsEmptyOrTransparent())
                {
                    using (SolidBrush brush = new SolidBrush(style.BackgroundColor))
                    {
                        this.Graphics.FillPath(brush, path);
                    }
                }
            }
            else
            {
                // The gradient spans the path's bounding rectangle. The two transparent end colors
                // are placeholders that InterpolationColors replaces, and TileFlipXY mirrors the
                // blend past the bounds.
                RectangleF rect = path.ToRectangle();
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Transparent, Color.Transparent, style.FillBlend.Rotate))
                {
                    brush.InterpolationColors = style.FillBlend.CreateColorBlend();
                    brush.WrapMode = WrapMode.TileFlipXY;
                    this.Graphics.FillPath(brush, path);
                }
            }
        }

        /// <summary>
        /// With a = atan2(y, x) and t the angle in radians, newRadian is π/2 − a − t, so
        /// sin(newRadian) = cos(a+t) and cos(newRadian) = sin(a+t). The result is the point minus
        /// the same point turned by t about the origin. Example: (10, 0) with a quarter turn gives
        /// a turned point of (0, 10), and the result is (10, −10).
        /// </summary>
        public PointF GetRotate(PointF point, float angle)
        {
            double len = Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
            double radian = Math.Atan2(point.Y, point.X);
            double newRadian = LYConvert.ToRadian(90) - radian - LYConvert.ToRadian(angle);
            PointF p = new PointF();
            p.X = point.X - (float)(len * Math.Sin(newRadian));
            p.Y = point.Y - (float)(len * Math.Cos(newRadian));
            return p;
        }

        public PointF GetRotate(float x, float y, float angle)
        {
            return GetRotate(new PointF(x, y), angle);
        }

        #region DrawLine

        public void DrawLine(LYLine line, LYLineStyle style)
        {
            // The line draws itself by calling back into this wrapper.
            line.Draw(this, style);
        }

        public void DrawLine(PointF p1, PointF p2, LYLineStyle style)
        {
            DrawLine(new LYLine(p1, p2), style);
        }

        public void DrawLine(float x1, float y1, float x2, float y2, LYLineStyle style)
        {
            DrawLine(new LYLine(new PointF(x1, y1), new PointF(x2, y2)), style);
        }

        #endregion

        #region DrawTriangle

        /// <summary>
        /// 绘制等三角形
        /// </summary>
        public GraphicsPath DrawTriangle(PointF cp, float radius, float angle, LYStyle style)
        {
            // The smoothing mode is set on the shared Graphics and stays set after the call
            // returns.
            this.Graphics.SmoothingMode = style.SmoothingMode;
            GraphicsPath tpath = LYPath.CreateTrianglePath(cp, radius, angle);
            // The outer path is kept for the return value, because tpath is replaced by the inner
            // paths below.
            GraphicsPath path = tpath;
            this._Fill(tpath, style);
            if (style.Border.BorderLineStyle != LYBorderLineStyle.None)
            {
                this._DrawBorder(tpath, style.Border);
            }
            if (style.Border.BorderLineStyle == LYBorderLineStyle.Double)
            {
                // The inner border sits 1 radius unit inside. Its color comes from the style's
                // BaseColor and is written into style.Border, so the style object keeps that color
                // afterwards.
                radius -= 1;
                style.Border.Color = LYColor.GetBorderLighterColor(style.BaseColor);
                tpath = LYPath.CreateTrianglePath(cp, radius, angle);
                this._DrawBorder(tpath, style.Border);
            }
            if (style.BackgroundImage != null)
            {
                // The shrinks add up: with a Double border the image path is 2 units inside the
                // outer triangle, and without one it is 1 unit inside.
                radius -= 1;
                tpath = LYPath.CreateTrianglePath(cp, radius, angle);
                this.FillImage(style.BackgroundImage, style.Layout, tpath);
            }
            return path;
        }

        /// <summary>
        /// 绘制等三角形
        /// </summary>
        public GraphicsPath DrawTriangle(PointF cp, float radius, float angle, Color color)
        {
            LYStyle style = LYStyle.FromColor(color);
            return this.DrawTriangle(cp, radius, angle, style);
        }

        /// <summary>
        /// 绘制等三角形
        /// </summary>
        public GraphicsPath DrawTriangle(PointF cp, float radius, LYStyle style)
        {
            return this.DrawTriangle(cp, radius, 0, style);
        }

        /// <summary>
        /// 绘制等三角形
        /// </summary>
        public GraphicsPath DrawTriangle(PointF cp, float radius, Color color)
        {
            return this.DrawTriangle(cp, radius, 0, color);
        }



        /// <summary>
        /// 绘制三角形
        /// </summary>
        public GraphicsPath DrawTriangle(RectangleF rect, float angle, LYStyle style)
        {
            // Same order as the centred-triangle overload, but the rectangle is deflated by 1
            // pixel on each side instead of the radius being reduced.
            this.Graphics.SmoothingMode = style.SmoothingMode;
            GraphicsPath tpath = LYPath.CreateTrianglePath(rect, angle);
            GraphicsPath path = tpath;
            this._Fill(tpath, style);
            if (style.Border.BorderLineStyle != LYBorderLineStyle.None)
            {
                this._DrawBorder(tpath, style.Border);
            }
            if (style.Border.BorderLineStyle == LYBorderLineStyle.Double)
            {
                // The lighter color is written straight into style.Border, so the caller's style
                // keeps it after this call.
                style.Border.Color = LYColor.GetBorderLighterColor(style.BaseColor);
                rect.Inflate(-1, -1);
                tpath = LYPath.CreateTrianglePath(rect, angle);
                this._DrawBorder(tpath, style.Border);
            }
            if (style.BackgroundImage != null)
            {
                rect.Inflate(-1, -1);
                tpath = LYPath.CreateTrianglePath(rect, angle);
                this.FillImage(style.BackgroundImage, style.Layout, tpath);
            }
            return path;
        }

        /// <summary>
        /// 绘制三角形
        /// </summary>
        public GraphicsPath DrawTriangle(RectangleF rect, float angle, Color color)
        {
            LYStyle style = LYStyle.FromColor(color);
            return this.DrawTriangle(rect, angle, style);
        }

        /// <summary>
        /// 绘制三角形
        /// </summary>
        public GraphicsPath DrawTriangle(RectangleF rect, LYStyle style)
        {
            return this.DrawTriangle(rect, 0, style);
        }

         /// <summary>
        /// 绘制三角形
        /// </summary>
        public GraphicsPath DrawTriangle(RectangleF rect, Color color)
        {
            return this.DrawTriangle(rect, 0, color);
        }
        #endregion

        #region DrawRectangle

        /// <summary>
        /// The returned path is the outer rounded rectangle. The inner border and the image use
        /// their own reduced rectangles.
        /// </summary>
        public GraphicsPath DrawRectangle(RectangleF rect, float radius, int mask, LYStyle style)
        {
            this.Graphics.SmoothingMode = style.SmoothingMode;
            GraphicsPath tpath = LYPath.CreateRectanglePath(rect, radius, mask); ;
            GraphicsPath path = tpath;
            this._Fill(tpath, style);
            if (style.Border.BorderLineStyle != LYBorderLineStyle.None)
            {
                this._DrawBorder(tpath, style.Border);
            }
            if (style.Border.BorderLineStyle == LYBorderLineStyle.Double)
            {
                // The inner border is drawn with a clone, so the lighter color is not written back
                // into style.Border.
                LYLineStyle lstyle = (LYLineStyle)style.Border.Clone();
                // When BaseColor is empty or transparent, the lighter color is derived from the
                // border color instead.
                Color baseColor = style.BaseColor.IsEmptyOrTransparent() ? lstyle.Color : style.BaseColor;
                lstyle.Color = LYColor.GetBorderLighterColor(baseColor);
                // Inflate(-1, -1) moves X and Y in by 1 and reduces Width and Height by 2. For
                // (0,0,100,40) this gives (1,1,98,38). The mask cases then adjust it: an even
                // non-zero mask gives width 99, and mask 1 gives height 39 with Y moved to 2.
                rect.Inflate(-1, -1);
                if (mask != 0 && mask % 2 == 0)
                {
                    rect.Width += 1;
                }
                if (mask % 2 == 1)
                {
                    rect.Height += 1;
                }
                if (mask == 1)
                {
                    rect.Y += 1;
                }
                if (mask == 4)
                {
                    rect.X += 1;
                }
                tpath = LYPath.CreateRectanglePath(rect, radius, mask);
                this._DrawBorder(tpath, lstyle);
            }
            if (style.BackgroundImage != null)
            {
                // The image path is a plain rectangle with no radius or mask, inset one more
                // pixel. Without a Double border this is the first inset, so the image starts 1
                // pixel inside the outer edge.
                rect.Inflate(-1, -1);
                tpath = LYPath.CreateRectanglePath(rect);
                this.FillImage(style.BackgroundImage, style.Layout, tpath);
            }
            return path;
        }

        public GraphicsPath DrawRectangle(RectangleF rect, float round, LYStyle style)
        {
            return this.DrawRectangle(rect, round, 0, style);
        }

        public GraphicsPath DrawRectangle(RectangleF rect,  LYStyle style)
        {
            return this.DrawRectangle(rect, 0, 0, style);
        }

        /// <summary>
        /// The background is drawn first, and the bar is drawn over it 1 pixel inside on every
        /// side.
        /// </summary>
        public void DrawProgressBar(RectangleF rect, int radius, float percent, LYStyle bgStyle, LYStyle barStyle)
        {
            this.DrawRectangle(rect, radius, bgStyle);
            // percent is clamped to the range 0 to 1, so values outside it draw an empty bar or a
            // full bar.
            if (percent < 0)
            {
                percent = 0;
            }
            if (percent > 1)
            {
                percent = 1;
            }
            // The bar length is truncated. Example: width 102 at 0.5 gives (100 × 0.5) = 50 pixels
            // starting at Left+1. A result of 0 skips the bar entirely.
            int len = (int)((rect.Width - 2) * percent);
            if (len > 0)
            {
                RectangleF rect2 = new RectangleF(rect.Left + 1, rect.Top + 1, len, rect.Height - 2);
                this.DrawRectangle(rect2, radius, barStyle);
            }
        }

        public void DrawProgressBar(RectangleF rect, float percent, LYStyle bgStyle, LYStyle barStyle)
        {
            this.DrawProgressBar(rect, 0, percent, bgStyle, barStyle);
        }

        #endregion

        #region DrawText

        /// <summary>
        /// Returns the top-left offset needed to keep rotated text inside its rotated bounding box,
        /// together with that box's size. The offset is relative to the origin, so callers move it
        /// by their own point. Layout width is capped at 1000.
        /// </summary>
        public RectangleF MeasureTextRange(string text, LYStyle style)
        {
            double radian = LYConvert.ToRadian(style.FontRotate);
            SizeF size = this.Graphics.MeasureString(text, style.Font, 1000, style.Format);
            SizeF rotateSize = LYImage.GetRotateSize(radian, size.Width, size.Height);

            // The sign tests pick which rotated edges stick out to the left or above. Only those
            // parts add to the offset, because negative contributions are clamped to 0.
            bool isNegativeX = Math.Sin(radian) > 0 || Math.Cos(radian) < 0;
            bool isNegativeY = Math.Round(Math.Sin(radian)) <= 0 || Math.Cos(radian) < 0;
            float x = 0;
            float y = 0;
            if (isNegativeX)
            {
                int x1 = (int)(size.Height * Math.Sin(radian));
                int x2 = (int)(size.Width * Math.Cos(3.14 - (radian)));
                x = (x1 > 0 ? x1 : 0) + (x2 > 0 ? x2 : 0);
            }
            if (isNegativeY)
            {
                float y1 = size.Width * (float)Math.Sin(radian);
                float y2 = size.Height * (float)Math.Cos(radian);
                y = (y1 < 0 ? -y1 : 0) + (y2 < 0 ? -y2 : 0);
            }
            // Example at rotation 0: isNegativeX is false, and Round(sin 0) = 0 makes isNegativeY
            // true. Then y1 = 0 and y2 = the text height, so nothing adds and y = 0. A 12-point
            // font then gives (int)(0 + log10 12 ≈ 1.08) = 1, so the result is (0, 1, W, H).
            y = (int)(y + Math.Log10(style.Font.Size));//下坡度补偿
            return new RectangleF(x, y, rotateSize.Width, rotateSize.Height);
        }

        /// <summary>
        /// styles needs an entry for each character and at least one entry, because styles[0] sets
        /// the trailing pad. X and Y come from the first character.
        /// </summary>
        public RectangleF MeasureWordRange(string text, LYStyle[] styles)
        {
            RectangleF rect = new RectangleF();
            for (int i = 0; i < text.Length; i++)
            {
                RectangleF trect = this.MeasureTextRange(text[i].ToString(), styles[i]);
                if (i == 0)
                {
                    rect.X = trect.X;
                    rect.Y = trect.Y;
                }
                // Each character advances by 80% of its measured width plus its own Spacing, and
                // the height is the tallest character. Example: widths 10 and 12, Spacing 2, size
                // 12 gives 8+2 + 9.6+2 + 4 = 25.6.
                rect.Width += trect.Width * 0.8f + styles[i].Spacing;
                if (rect.Height < trect.Height)
                {
                    rect.Height = trect.Height;
                }
            }
            rect.Width += styles[0].Font.Size / 3f;
            return rect;
        }

        /// <summary>
        /// positions is replaced by the array that _GetPositions builds; the incoming array is not
        /// filled in place.
        /// </summary>
        internal RectangleF MeasureWordRange(string text, PointF point, LYStyle style, ref PointF[] positions)
        {
            RectangleF rect = new RectangleF();
            positions = this._GetPositions(text, point, style, ref rect);
            return rect;
        }

        public void DrawText(string text, RectangleF rect, LYStyle style)
        {
            // The rotation pivots on the rectangle's top-left corner and is set as the Graphics
            // transform for the duration of the draw.
            if (style.FontRotate != 0)
            {
                this.Graphics.Transform = this._RotateText(text, style.FontRotate, rect.X, rect.Y);
            }
            this.Graphics.TextRenderingHint = style.TextRendering;
            if (style.FontBlend.Mode == LYBlendMode.Linear)
            {
                this._DrawTextByLinear(text, rect, style);
            }
            else
            {
                this._DrawTextBySolid(text, rect, style);
            }
            // Resetting sets the identity matrix, so any transform the Graphics held before this
            // call is cleared as well.
            this.Graphics.ResetTransform();
        }

        public RectangleF DrawText(string text, PointF point, LYStyle style)
        {
            // The measured offset is added to point, and that rectangle is both the layout box and
            // the return value.
            RectangleF rect = this.MeasureTextRange(text, style);
            rect.Offset(point);
            this.DrawText(text, rect, style);
            return rect;
        }

        public RectangleF DrawText(string text, float x, float y, LYStyle style)
        {
            return this.DrawText(text, new PointF(x, y), style);
        }

        void _DrawTextByLinear(string text, RectangleF rect, LYStyle style)
        {
            // The gradient spans the text's layout rectangle, so a text's colors stretch across
            // its own box.
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Transparent, Color.Transparent, style.FontBlend.Rotate))
            {
                brush.InterpolationColors = style.FontBlend.CreateColorBlend();
                brush.WrapMode = WrapMode.TileFlipXY;
                this.Graphics.DrawString(text, style.Font, brush, rect, style.Format);
            }
        }

        void _DrawTextBySolid(string text, RectangleF rect, LYStyle style)
        {
            using (SolidBrush brush = new SolidBrush(style.ForeColor))
            {
                this.Graphics.DrawString(text, style.Font, brush, rect, style.Format);
            }
        }

        /// <summary>
        /// The returned rectangle comes from MeasureWordRange and is not moved by point.
        /// </summary>
        public RectangleF DrawWord(string text, PointF point, LYStyle[] styles)
        {
            RectangleF rect = this.MeasureWordRange(text, styles);
            float x = point.X;
            float y = point.Y;
            RectangleF trect;
            for (int i = 0; i < text.Length; i++)
            {
                trect = this.MeasureTextRange(text[i].ToString(), styles[i]);
                this.DrawText(text[i].ToString(), new PointF(x, y), styles[i]);
                // The pen advances by 80% of each character's measured width, so neighbouring
                // glyph boxes overlap.
                x += trect.Width * 0.8f;
            }
            return rect;
        }

        public RectangleF DrawWord(string text, float x, float y, LYStyle[] styles)
        {
            return this.DrawWord(text, new PointF(x, y), styles);
        }

        public RectangleF DrawWord(string text, PointF point, LYStyle style)
        {
            // _GetPositions fills in rect by reference, and DrawWord then uses it as the gradient
            // area.
            RectangleF rect = new RectangleF();
            PointF[] positions = this._GetPositions(text, point, style, ref rect);
            this.DrawWord(text, point, positions, rect, style);
            return rect;
        }

        public RectangleF DrawWord(string text, float x, float y, LYStyle style)
        {
            return this.DrawWord(text, new PointF(x, y), style);
        }

        /// <summary>
        /// Draws through GdipDrawDriverString with explicit per-glyph positions. positions must
        /// hold at least text.Length points. Rotation is passed as a native matrix about the start
        /// point instead of being set on the Graphics, so the Graphics transform is left untouched.
        /// The flags always hold CmapLookup (1); LimitSubpixel (8) is added unless the rendering
        /// hint is an anti-alias mode.
        /// </summary>
        internal void DrawWord(string text, PointF point, PointF[] positions, RectangleF rect, LYStyle style)
        {
            // When there is no rotation, a zero handle is passed to the native call.
            IntPtr handle = IntPtr.Zero;
            if (style.FontRotate != 0)
            {
                // The rotation pivots on the start point of the word, not on each glyph.
                handle = this._RotateText(text, style.FontRotate, point.X, point.Y).ToHMatrix();
            }
            this.Graphics.TextRenderingHint = style.TextRendering;
            int flags = style.TextRendering == TextRenderingHint.AntiAlias
                || style.TextRendering == TextRenderingHint.AntiAliasGridFit ? 1 : 9;
            if (style.FontBlend.Mode == LYBlendMode.Linear)
            {
                this._DrawWordByLinear(text, rect, handle, positions, style, flags);
            }
            else
            {
                this._DrawWordBySolid(text, handle, positions, style, flags);
            }
        }

        /// <summary>
        /// Builds one glyph origin per character and grows rect to the whole word. rect's X and Y
        /// become point. The rotation in radians is the same on every pass through the loop.
        /// </summary>
        PointF[] _GetPositions(string text, PointF point, LYStyle style, ref RectangleF rect)
        {
            PointF[] positions = new PointF[text.Length];
            rect.X = point.X;
            rect.Y = point.Y;
            float spacing = 0f;
            for (int i = 0; i < text.Length; i++)
            {
                double radian = LYConvert.ToRadian(style.FontRotate);
                RectangleF trect = this.MeasureTextRange(text[i].ToString(), style);
                // DrawDriverString places glyphs by their baseline origin. The 1.3 × size shift
                // along the rotated axis moves the measured top-left down toward that baseline.
                float x = trect.X - style.Font.Size * 1.3f * (float)Math.Sin(radian);
                // For rotations from 0 to 180 degrees, x is nudged by one sixth of the font size:
                // forward while the cosine is positive, backward otherwise. Negative rotations
                // skip this step.
                if (radian >= 0 && radian <= LYConvert.ToRadian(180))
                {
                    x += (Math.Cos(radian) > 0 ? 1 : -1) * style.Font.Size / 6f;
                }
                float y = trect.Y + style.Font.Size * 1.3f * (float)Math.Cos(radian);
                // Example at rotation 0 with size 12 and a measured offset of (0, 1): x = 0 + 2 =
                // 2 and y = 1 + 15.6 = 16.6. The 135–315 degree correction does not apply.
                if (radian >= LYConvert.ToRadian(135) && radian <= LYConvert.ToRadian(315))
                {
                    y += ((Math.Sin(radian) > 0 ? -1 : -1.5f) * style.Font.Size / 6f);
                }
                // The advance is added before placing each character after the first. It is the
                // previous character's 80% width plus Spacing, so the first glyph sits at point
                // plus its own offset.
                if (i > 0)
                {
                    rect.Width += spacing + style.Spacing;
                }
                if (rect.Height < trect.Height)
                {
                    rect.Height = trect.Height;
                }
                positions[i] = new PointF(point.X + rect.Width + x, point.Y + y);
                spacing = trect.Width * 0.8f;

            }
            // The last character's advance and a pad of one third of the font size close the
            // range, matching the pad used in MeasureWordRange.
            rect.Width += spacing + style.Font.Size / 3f;
            return positions;
        }

        Matrix _RotateText(string text, float rotate, float x, float y)
        {
            Matrix matrix = new Matrix();
            // Matrix.RotateAt takes degrees, so FontRotate is in degrees, and the pivot is (x, y).
            matrix.RotateAt(rotate, new PointF(x, y));
            return matrix;
        }

        void _DrawWordByLinear(string text, RectangleF rect, IntPtr matrix, PointF[] positions, LYStyle style, int flags)
        {
            // The gradient is laid over the word's whole measured range, so a single blend runs
            // across every glyph.
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Transparent, Color.Transparent, style.FontBlend.Rotate))
            {
                brush.InterpolationColors = style.FontBlend.CreateColorBlend();
                brush.WrapMode = WrapMode.TileFlipXY;
                WindowsAPI.GdipDrawDriverString(this.Graphics.ToHGraphics(), text, text.Length, style.Font.ToHFont(),
                    brush.ToHBrush(), positions, flags, matrix);
            }
        }

        void _DrawWordBySolid(string text, IntPtr matrix, PointF[] positions, LYStyle style, int flags)
        {
            using (SolidBrush brush = new SolidBrush(style.ForeColor))
            {
                WindowsAPI.GdipDrawDriverString(this.Graphics.ToHGraphics(), text, text.Length, style.Font.ToHFont(),
                    brush.ToHBrush(), positions, flags, matrix);
            }
        }

        #endregion

        #region Fill

        public void FillImage(Image image, LYImageLayout layout, GraphicsPath path)
        {
            // Layouts without a case here draw nothing.
            switch (layout)
            {
                case LYImageLayout.None:
                    this._FillTexture(image, path, WrapMode.Clamp);
                    break;
                case LYImageLayout.Tile:
                    this._FillTexture(image, path, WrapMode.Tile);
                    break;
                case LYImageLayout.Center:
                    this._FillCenter(image, path);
                    break;
                case LYImageLayout.Stretch:
                    this._FillStretch(image, path);
                    break;
                case LYImageLayout.Zoom:
                    this._FillZoom(image, path);
                    break;
                default:
                    break;
            }
        }

        void _FillTexture(Image image, GraphicsPath path, WrapMode wrapMode)
        {
            // The clipped bitmap starts at the path's top-left corner, and so does the brush.
            Bitmap bitmap = LYImage.Clipping((Bitmap)image, path, ContentAlignment.MiddleCenter);
            using (TextureBrush brush = new TextureBrush(bitmap, wrapMode))
            {
                // The brush origin is moved to the path's top-left corner; without this the
                // texture would tile from the surface origin.
                brush.TranslateTransform(path.ToRectangle().X, path.ToRectangle().Y);
                this.Graphics.FillPath(brush, path);
            }
            // Clipping gives back the image itself when the path is larger than it; only a new
            // bitmap is released.
            if (bitmap != image) bitmap.Dispose();
        }

        void _FillCenter(Image image, GraphicsPath path)
        {
            RectangleF rect = path.ToRectangle();
            Bitmap bitmap = LYImage.Clipping((Bitmap)image, path, ContentAlignment.MiddleCenter);
            // Only an image larger than the path in both dimensions is clipped and filled through
            // the path. Otherwise it is drawn whole at its own size, centred, and may spill past
            // the path.
            if (image.Width > rect.Width && image.Height > rect.Height)
            {
                using (TextureBrush brush = new TextureBrush(bitmap, WrapMode.Clamp))
                {
                    brush.TranslateTransform(rect.X, rect.Y);
                    this.Graphics.FillPath(brush, path);
                }
            }
            else
            {
                PointF p = new PointF();
                // Example: a 100×100 path at (x, y) with a 40×60 image draws the image at (x+30,
                // y+20). An image wider but not taller than the path gets a negative X offset.
                p.X = rect.X + (rect.Width - image.Width) / 2f;
                p.Y = rect.Y + (rect.Height - image.Height) / 2f;
                this.Graphics.DrawImage(bitmap, new Rectangle((int)p.X, (int)p.Y, bitmap.Width, bitmap.Height));
            }
            if (bitmap != image) bitmap.Dispose();
        }

        void _FillStretch(Image image, GraphicsPath path)
        {
            Bitmap bitmap = (Bitmap)image;
            RectangleF rect = path.ToRectangle();
            // The image is scaled to the bounding rectangle and then clipped to the path's shape
            // before being drawn into that rectangle.
            Bitmap zoom = LYImage.Zoom(bitmap, rect.Width, rect.Height);
            bitmap = LYImage.Clipping(zoom, path, ContentAlignment.MiddleCenter);
            this.Graphics.DrawImage(bitmap, rect);
            bitmap.Dispose();
            zoom.Dispose();
        }

        void _FillZoom(Image image, GraphicsPath path)
        {
            RectangleF rect = path.ToRectangle();
            // The zoomed size is computed from the truncated path bounds, and the result is
            // centred on the path's rectangle at its own size.
            SizeF size = LYImage.GetZoomSize((Bitmap)image, (int)rect.Width, (int)rect.Height);
            Bitmap zoom = LYImage.Zoom((Bitmap)image, size.Width, size.Height);
            Bitmap newImage = LYImage.Clipping(zoom, path, ContentAlignment.MiddleCenter);
            PointF p = new PointF();
            p.X = rect.X + (rect.Width - newImage.Width) / 2f;
            p.Y = rect.Y + (rect.Height - newImage.Height) / 2f;
            this.Graphics.DrawImage(newImage, p);
            newImage.Dispose();
            zoom.Dispose();
        }

        /// <summary>
        /// The image is clipped, and optionally zoomed, only when it exceeds the path bounds in
        /// both dimensions; otherwise it keeps its size and may spill past the path. Alignment is
        /// read from the ContentAlignment name: the Top, Middle or Bottom prefix sets Y, and the
        /// Left, Center or Right suffix sets X. The processed bitmap is drawn at its own size.
        /// </summary>
        public RectangleF DrawImage(Image image, GraphicsPath path, ContentAlignment align, bool allowZoom, float opacity)
        {
            // bitmap may be replaced by a zoomed or clipped copy below. The cast means image must
            // be a Bitmap.
            Bitmap bitmap = (Bitmap)image;
            RectangleF rect1 = path.ToRectangle();
            if (image.Width > rect1.Width && image.Height > rect1.Height)
            {
                if (allowZoom)
                {
                    bitmap = LYImage.Zoom(bitmap, rect1.Width, rect1.Height);
                }
                bitmap = LYImage.Clipping(bitmap, path, ContentAlignment.TopLeft);
            }
            RectangleF rect2 = new Rectangle();
            // Every ContentAlignment name begins with Top, Middle or Bottom and ends with Left,
            // Center or Right, so exactly one vertical test and one horizontal test match.
            // Example: bounds (10,10,100,50), a 40×20 bitmap and MiddleRight give Y = 25 and X =
            // 70.
            if (align.ToString().StartsWith("Top"))
            {
                rect2.Y = rect1.Y;
            }
            if (align.ToString().StartsWith("Middle"))
            {
                rect2.Y = rect1.Y + (rect1.Height - bitmap.Height) / 2f;
            }
            if (align.ToString().StartsWith("Bottom"))
            {
                rect2.Y = rect1.Y + rect1.Height - bitmap.Height;
            }
            if (align.ToString().EndsWith("Left"))
            {
                rect2.X = rect1.X;
            }
            if (align.ToString().EndsWith("Center"))
            {
                rect2.X = rect1.X + (rect1.Width - bitmap.Width) / 2f;
            }
            if (align.ToString().EndsWith("Right"))
            {
                rect2.X = rect1.X + rect1.Width - bitmap.Width;
            }
            rect2.Width = bitmap.Width;
            rect2.Height = bitmap.Height;

            ImageAttributes att = new ImageAttributes();
            // Only entry [3][3] differs from the identity, and it scales each pixel's alpha. An
            // opacity of 0.5 halves it, and opacity of 1 or more leaves the attributes empty.
            if (opacity < 1)
            {
                float[][] matrix = new float[][] { 
                    new float[]{ 1f, 0, 0, 0, 0 }, 
                    new float[]{ 0, 1f, 0, 0, 0 }, 
                    new float[]{ 0, 0, 1f, 0, 0 }, 
                    new float[]{ 0, 0, 0, opacity, 0 }, 
                    new float[]{ 0, 0, 0, 0, 1f } 
                };
                ColorMatrix cm = new ColorMatrix(matrix);
                att.SetColorMatrix(cm);
            }
            // The destination is truncated to whole pixels, and the whole source bitmap is drawn
            // into it.
            this.Graphics.DrawImage(bitmap, Rectangle.Truncate(rect2), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, att);
            return rect2;
        }

        public RectangleF DrawImage(Image image, GraphicsPath path, ContentAlignment align, float opacity)
        {
            return this.DrawImage(image, path, align, false, opacity);
        }

        public RectangleF DrawImage(Image image, GraphicsPath path, ContentAlignment align, bool allowZoom)
        {
            return this.DrawImage(image, path, align, allowZoom, 1f);
        }

        public RectangleF DrawImage(Image image, GraphicsPath path, ContentAlignment align)
        {
            return this.DrawImage(image, path, align, false, 1f);
        }

        public RectangleF DrawImage(Image image, PointF point, float opacity)
        {
            // A rectangle path the size of the image's bounds is built at point, so the result is
            // drawn top-left aligned without zoom.
            RectangleF rect = image.GetBounds();
            rect.Offset(point);
            GraphicsPath path = LYPath.CreateRectanglePath(rect);
            return this.DrawImage(image, path, ContentAlignment.TopLeft, false, opacity);
        }

        public RectangleF DrawImage(Image image, float left, float top, float opacity)
        {
            return this.DrawImage(image, new PointF(left, top), opacity);
        }

        public RectangleF DrawImage(Image image, PointF point)
        {
            return this.DrawImage(image, point, 1f);
        }

        public RectangleF DrawImage(Image image, float left, float top)
        {
            return this.DrawImage(image, new PointF(left, top), 1f);
        }
        #endregion

        #region 释放DISPOSE
        public void Dispose()
        {
            // This also disposes a Graphics that a caller passed to the constructor.
            this.Graphics.Dispose();
        }
        #endregion

        #endregion
    }
}
