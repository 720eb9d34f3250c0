/*
 * Checks the OpenApi.Imaging drawing helpers by drawing on white bitmaps and reading back single
 * pixels. Colours are compared through ToArgb because a named Color and an equal FromArgb value
 * are not equal under Color.Equals. Canvas gives a white bitmap, RedBlue one split into red and
 * blue halves, and Find collects the points whose colour passes a test; the shape, background,
 * text and image tests build on these. Other tests cover colour maths, paths and lines, icons
 * built by Ico and read from several sources, and drawing on a shown window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenApi.API;
using OpenApi.IO;
using OpenApi.Imaging;
using Xunit;

namespace OpenApi.Tests
{
    public class ImagingTests
    {
        [Fact]
        public void ColorsParseShadeAndBlend()
        {
            // Six hex digits map to red, green and blue; the shorter "#12" gives red 18 with zero
            // green and blue.
            Assert.Equal(Color.FromArgb(255, 128, 0), LYColor.FromColorName("#FF8000"));
            Assert.Equal(Color.FromArgb(18, 0, 0), "#12".ToColor());
            Assert.Equal(Color.Red.ToArgb(), "Red".ToColor().ToArgb());
            // 76 matches 0.299 × 255 = 76.2, rounded down.
            Assert.Equal(Color.FromArgb(76, 76, 76), Color.Red.ToGrayColor());
            Color random = LYColor.GetRandomColor(new Random(1));
            // Each channel of the random colour is below 255.
            Assert.True(random.R < 255 && random.G < 255 && random.B < 255);
            // Blue is H 160, L 120, S 240: 1.8 moves 90 % of the way to white, a darker of 1 keeps
            // two thirds of the luminosity, the dark border 10 % of that with half the saturation.
            Assert.Equal(Color.FromArgb(230, 230, 255), Color.Blue.ToLighterColor());
            Assert.Equal(Color.FromArgb(0, 0, 170), Color.Blue.ToDarkerColor(1));
            Assert.Equal(Color.FromArgb(62, 62, 185), LYColor.GetBorderDarkerColor(Color.Blue));
            Assert.Equal(Color.FromArgb(115, 115, 255), LYColor.GetBorderLighterColor(Color.Blue));
            Color brown = Color.FromArgb(200, 100, 50);
            Assert.Equal(Color.FromArgb(201, 100, 50), LYColor.AdjustBrightness(brown, 118));
            // Halfway from 0 to 200 gives 100 in each channel.
            Assert.Equal(Color.FromArgb(100, 100, 100), LYColor.GetLinearColor(Color.Black, Color.FromArgb(200, 200, 200), 0.5f));
            // Three steps from blue: the colour itself, the border-lighter shade, then the
            // ToLighterColor shade checked above.
            Assert.Equal(new[] { Color.FromArgb(0, 0, 255), Color.FromArgb(115, 115, 255), Color.FromArgb(230, 230, 255) }, LYColor.GetLinearColors(Color.Blue, 3));
            Assert.True(Color.Transparent.IsEmptyOrTransparent() && !Color.Blue.IsEmptyOrTransparent());
        }

        static Bitmap Canvas(int width, int height)
        {
            Bitmap image = new Bitmap(width, height);
            // A new Bitmap starts fully transparent, so it is cleared to white for the white-pixel
            // checks.
            using (Graphics g = Graphics.FromImage(image)) { g.Clear(Color.White); }
            return image;
        }

        // Red on the left half, blue on the right.
        static Bitmap RedBlue(int width, int height)
        {
            Bitmap image = Canvas(width, height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.Red);
                // width - width / 2 covers an odd pixel: width 5 puts blue at x 2 to 4.
                g.FillRectangle(Brushes.Blue, width / 2, 0, width - width / 2, height);
            }
            return image;
        }

        // The points of the image whose colour passes the test.
        static List<Point> Find(Bitmap image, Func<Color, bool> test)
        {
            // Walks every pixel, x outer and y inner, keeping the points that pass.
            return Enumerable.Range(0, image.Width).SelectMany(x => Enumerable.Range(0, image.Height).Select(y => new Point(x, y)))
                .Where(p => test(image.GetPixel(p.X, p.Y))).ToList();
        }

        [Fact]
        public void ShapesAreFilledAndBordered()
        {
            Bitmap image = Canvas(160, 80);
            using (LYGraphics g = LYGraphics.FromImage(image))
            {
                // A vertical blend from blue through red to white, with round corners and a double
                // border in shades of the middle colour.
                LYStyle style = LYStyle.CreateLinearStyle(LYBorderLineStyle.Double, LYFillMode.Linear, Color.Blue, Color.Red, Color.White);
                // Without smoothing, edge pixels get exact colours rather than blends, so they can
                // be compared directly.
                style.SmoothingMode = SmoothingMode.None;
                g.DrawRectangle(new RectangleF(10, 10, 40, 30), 8, style);
                // The top row at y 10 is the outer dark line of the double border and y 11 the
                // inner light one, both shades of red, the middle colour.
                Assert.Equal(LYColor.GetBorderDarkerColor(Color.Red).ToArgb(), image.GetPixel(30, 10).ToArgb());
                Assert.Equal(LYColor.GetBorderLighterColor(Color.Red).ToArgb(), image.GetPixel(30, 11).ToArgb());
                // (11,11) lies in the corner cut away by radius 8, so it stays white.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(11, 11).ToArgb());
                // Near the top the fill is mostly blue; near the bottom it blends red toward
                // white, which keeps red above 200.
                Assert.True(image.GetPixel(30, 14).B > image.GetPixel(30, 14).R + 100 && image.GetPixel(30, 36).R > 200);

                g.DrawTriangle(new PointF(80, 25), 15, Color.Green);
                // The centre is filled, while (66,12), beyond the triangle's corner, is not.
                Assert.Equal(Color.Green.ToArgb(), image.GetPixel(80, 25).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(66, 12).ToArgb());

                // Half of a 42 wide bar: (42 - 2) / 2 = 20 units from x 111.
                g.DrawProgressBar(new RectangleF(110, 10, 42, 10), 0, 0.5f, LYStyle.FromColor(Color.Yellow), LYStyle.FromColor(Color.Red));
                // x 125 lies in the red span from 111 to 131; x 140 is past it, on the yellow
                // track.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(125, 15).ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), image.GetPixel(140, 15).ToArgb());

                LYStyle office = LYNamedStyle.Office2007;
                office.SmoothingMode = SmoothingMode.None;
                g.DrawRectangle(new RectangleF(110, 30, 40, 40), office);
                // The named style's top edge has this colour, and its fill loses blue from top to
                // bottom.
                Assert.Equal("#FFEDA9".ToColor().ToArgb(), image.GetPixel(130, 30).ToArgb());
                Assert.True(image.GetPixel(130, 33).B > image.GetPixel(130, 67).B);

                g.DrawLine(10, 60, 90, 60, new LYLineStyle(2, Color.Black));
                // A line from a point to itself draws nothing, so (10,70) stays white.
                g.DrawLine(10, 70, 10, 70, new LYLineStyle(Color.Black));
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(50, 60).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(10, 70).ToArgb());
            }
        }

        [Fact]
        public void BackgroundImagesStayInTheirShape()
        {
            // Each layout shows the red and blue halves of a larger image inside a square away from
            // the origin (with no border the image sits one unit in: x 31 to 51, y 21 to 41).
            foreach (LYImageLayout layout in Enum.GetValues(typeof(LYImageLayout)))
            {
                Bitmap image = Canvas(70, 60);
                using (LYGraphics g = LYGraphics.FromImage(image))
                {
                    // The 24-pixel image is larger than the 22-pixel square; every layout must
                    // still show red at x 34 and blue at x 48, and nothing at x 28 or at (55,45).
                    g.DrawRectangle(new RectangleF(30, 20, 22, 22), new LYStyle { BackgroundImage = RedBlue(24, 24), Layout = layout });
                }
                Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.White.ToArgb(), Color.White.ToArgb() },
                    new[] { image.GetPixel(34, 30), image.GetPixel(48, 30), image.GetPixel(28, 30), image.GetPixel(55, 45) }.Select(c => c.ToArgb()));
            }

            // An image larger than the path is cut to it, from the top-left corner.
            Bitmap canvas = Canvas(80, 80);
            using (LYGraphics g = LYGraphics.FromImage(canvas))
            {
                // Top-left alignment puts image x 0 at x 30: red covers 30 to 49, blue 50 to 69,
                // and the path cuts it at 60. The return value is the path's bounds.
                RectangleF drawn = g.DrawImage(RedBlue(40, 40), LYPath.CreateRectanglePath(new RectangleF(30, 30, 30, 30)), ContentAlignment.TopLeft);
                Assert.Equal(new RectangleF(30, 30, 30, 30), drawn);
            }
            // (45,45) falls in red, (55,55) in blue, and (65,65) outside the cut.
            Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(45, 45).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), canvas.GetPixel(55, 55).ToArgb());
            Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(65, 65).ToArgb());

            // A triangle turned upside down shows its image below the centre (30,30), not above.
            canvas = Canvas(60, 60);
            using (LYGraphics g = LYGraphics.FromImage(canvas))
            {
                g.DrawTriangle(new RectangleF(10, 10, 40, 40), 180, new LYStyle { BackgroundImage = RedBlue(60, 60) });
            }
            // x 31 is just right of the centre, in the image's blue half.
            Assert.Equal(new[] { Color.White.ToArgb(), Color.Blue.ToArgb() }, new[] { canvas.GetPixel(30, 15).ToArgb(), canvas.GetPixel(31, 44).ToArgb() });
        }

        [Fact]
        public void TextIsMeasuredAndDrawn()
        {
            LYStyle style = LYStyle.CreateTextStyle(new Font("DejaVu Sans", 16), Color.Red);
            Bitmap image = Canvas(200, 60);
            using (LYGraphics g = LYGraphics.FromImage(image))
            {
                // Turning by 90 swaps width and height, and the turned box starts about one
                // unturned height to the right, to within one unit.
                RectangleF range = g.MeasureTextRange("MM", style);
                style.FontRotate = 90;
                RectangleF turned = g.MeasureTextRange("MM", style);
                Assert.Equal(Size.Round(new SizeF(range.Height, range.Width)), Size.Round(turned.Size));
                Assert.InRange(turned.X, range.Height - 1, range.Height);
                // Rotation is reset so the text drawn next is straight and matches range.
                style.FontRotate = 0;

                RectangleF text = g.DrawText("MM", 10, 10, style);
                Assert.Equal(range.Width, text.Width);
                List<Point> red = Find(image, c => c.R > 200 && c.G < 100);
                Assert.NotEmpty(red);
                // Every strongly red pixel lies inside the box DrawText returned.
                Assert.All(red, p => Assert.True(text.Contains(p)));

                // One colour per letter, left to right.
                Color[] colors = { Color.Red, Color.Lime, Color.Blue };
                LYStyle[] styles = colors.Select(c => LYStyle.CreateTextStyle(new Font("DejaVu Sans", 16), c)).ToArray();
                // The canvas is cleared before the word so the earlier text is not counted.
                g.Graphics.Clear(Color.White);
                RectangleF word = g.DrawWord("MMM", 0, 0, styles);
                // DrawWord returns the same box that MeasureWordRange gives.
                Assert.Equal(g.MeasureWordRange("MMM", styles), word);
                // Averages x over the pixels exactly equal to each colour, which skips antialiased
                // edges; Average throws if a colour has no exact pixel.
                double[] middles = colors.Select(c => Find(image, p => p.ToArgb() == c.ToArgb()).Average(p => p.X)).ToArray();
                // The letter centres increase from left to right and stay inside the word.
                Assert.True(middles[0] < middles[1] && middles[1] < middles[2] && middles[2] < word.Right);

                Bitmap alone = LYGraphics.DrawTextToImage(g.Graphics, "MM", new PointF(5, 5), style);
                // The image is the offset plus the measured size, truncated to whole pixels: a
                // width of 40.6 gives 45.
                Assert.Equal(new Size(5 + (int)range.Width, 5 + (int)range.Height), alone.Size);
                Assert.NotEmpty(Find(alone, c => c.A == 255 && c.R == 255));
                // The 5-pixel strips at the left and top hold only fully transparent pixels.
                Assert.Empty(Find(alone, c => c.A > 0).Where(p => p.X < 5 || p.Y < 5));
            }
        }

        [Fact]
        public void CaptchaDrawsItsCode()
        {
            string code;
            Bitmap image = LYValidateCode.DrawCode(4, new Size(100, 40), true, out code);
            Assert.Matches("^[0-9A-Za-z]{4}$", code);
            Assert.Equal(new Size(100, 40), image.Size);
            // Between 50 and 3000 of the 4000 pixels are not white: something was drawn, but not
            // over everything.
            Assert.InRange(Find(image, c => c.ToArgb() != Color.White.ToArgb()).Count, 50, 3000);

            // Solid red letters turned by 20°, on an image sized to them.
            LYStyle style = LYStyle.CreateTextStyle(new Font("DejaVu Sans", 20), Color.Red);
            style.BackgroundColor = Color.White;
            style.FontRotate = 20;
            // The image size comes from the style, so only a range is checked for six turned
            // letters.
            image = LYValidateCode.DrawCode(6, style, true, false, out code);
            Assert.Equal(6, code.Length);
            Assert.InRange(image.Width, 60, 200);
            // Red blended onto white keeps red at 255, so even antialiased edges pass; any other
            // colour drawn would fail.
            Assert.All(Find(image, c => c.ToArgb() != Color.White.ToArgb()), p => Assert.True(image.GetPixel(p.X, p.Y).R == 255));
            Assert.NotEmpty(Find(image, c => c.ToArgb() == Color.Red.ToArgb()));
        }

        [Fact]
        public void ImagesAreResizedCutGreyedMergedAndEncoded()
        {
            Bitmap image = RedBlue(40, 20);
            Assert.Equal(new Size(20, 10), image.Zoom(20, 10).Size);
            // Float arguments scale the size: 40 × 0.5 = 20 wide and 20 × 2 = 40 high.
            Assert.Equal(new Size(20, 40), image.Zoom(0.5f, 2f).Size);

            // Cut to a 10x10 path from the middle: red then blue.
            Bitmap cut = LYImage.Clipping(image, LYPath.CreateRectanglePath(new RectangleF(5, 5, 10, 10)), ContentAlignment.MiddleCenter);
            Assert.Equal(new Size(10, 10), cut.Size);
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, new[] { cut.GetPixel(2, 5).ToArgb(), cut.GetPixel(8, 5).ToArgb() });

            byte[] png = image.CreateBytes(ImageFormat.Png);
            // With no format, CreateBytes writes GIF, whose data starts with "GIF".
            Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(image.CreateBytes(), 0, 3));
            Bitmap loaded = new Bitmap(new MemoryStream(png));
            // Both the extension method and LYImage report the loaded format as "Png".
            Assert.Equal("Png", loaded.GetImageFormat());
            Assert.Equal("Png", new LYImage(loaded).GetFormat());
            string thumbnail = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "thumbnail.png");
            // CreateThumbnailImage returns an 8 × 4 image and writes the same size to the given
            // file under HOME.
            Assert.Equal(new Size(8, 4), new LYImage(loaded).CreateThumbnailImage(8, 4, thumbnail).Size);
            Assert.Equal(new Size(8, 4), Image.FromFile(thumbnail).Size);

            string base64 = image.ToBase64();
            Assert.StartsWith("data:image/png;base64,", base64);
            // FromBase64 is called on a throwaway bitmap and returns the decoded image; (30,10)
            // lies in its blue half.
            Bitmap decoded = (Bitmap)new Bitmap(1, 1).FromBase64(base64);
            Assert.Equal(Color.Blue.ToArgb(), decoded.GetPixel(30, 10).ToArgb());

            Color grey = ((Bitmap)((Image)image.Clone()).CreateGrayImage()).GetPixel(5, 5);
            // A grey pixel has equal channels.
            Assert.True(grey.R == grey.G && grey.G == grey.B && grey.R > 100);
            // Half opacity gives alpha near 127.5; the range allows rounding either way.
            Assert.InRange(((Bitmap)LYImage.CreateTransparentImage(RedBlue(4, 4), 0.5f)).GetPixel(1, 1).A, 126, 128);

            // Side by side, centred; the corner colour (red) turns transparent, as do the gaps.
            Bitmap merged = (Bitmap)LYImage.HorizontalMerge(StringAlignment.Center, RedBlue(10, 20), Canvas(10, 10));
            // The widths add to 20 and the taller height of 20 is kept; the 10-high canvas is
            // centred at y 5 to 14, so (15,10) is white and (15,2) is gap.
            Assert.Equal(new Size(20, 20), merged.Size);
            Assert.Equal(new[] { 0, Color.Blue.ToArgb(), Color.White.ToArgb(), 0 },
                new[] { merged.GetPixel(2, 5), merged.GetPixel(8, 5), merged.GetPixel(15, 10), merged.GetPixel(15, 2) }.Select(c => c.ToArgb()));
        }

        [Fact]
        public void PathsLinesAndPolygons()
        {
            GraphicsPath round = LYPath.CreateRectanglePath(new RectangleF(0, 0, 40, 40), 10);
            // ToRectangle gives the path's bounds, 40 × 40 despite the rounded corners.
            Assert.Equal(new RectangleF(0, 0, 40, 40), round.ToRectangle());
            // (1,1) is cut off by the radius-10 corner, unlike in the square-cornered path.
            Assert.False(round.IsVisible(1, 1));
            Assert.True(round.IsVisible(20, 1) && round.IsVisible(20, 20) && round.IsVisible(39, 20));
            Assert.True(LYPath.CreateRectanglePath(new RectangleF(0, 0, 40, 40)).IsVisible(1, 1));
            GraphicsPath triangle = LYPath.CreateTrianglePath(new PointF(50, 50), 20);
            // (35,35) lies outside the triangle of size 20 around (50,50).
            Assert.True(triangle.IsVisible(50, 50) && !triangle.IsVisible(35, 35));
            // Rounded corners stay inside a diamond, and inside the triangle (50,30), (67,60), (33,60).
            PointF[] diamond = { new PointF(50, 10), new PointF(90, 50), new PointF(50, 90), new PointF(10, 50), new PointF(50, 10) };
            Assert.True(new RectangleF(10, 10, 80, 80).Contains(LYPath.CreatePath(diamond, 10).ToRectangle()));
            Assert.True(new RectangleF(33, 30, 34, 30).Contains(LYPath.CreateTrianglePath(new PointF(50, 50), 20, 0, 5).ToRectangle()));
            // Negative coordinates keep their bounds too.
            Assert.Equal(new RectangleF(-40, -30, 20, 10), LYPath.CreateRectanglePath(new RectangleF(-40, -30, 20, 10)).ToRectangle());

            LYLine line = new LYLine(new PointF(0, 0), new PointF(30, 40));
            // A run of 30 by 40 gives length 50; Angle is in radians, checked to 5 decimals.
            Assert.Equal(50, line.Length);
            Assert.Equal(Math.Atan2(40, 30), line.Angle, 5);
            // DotOverLine's sign gives the side: opposite signs for points on either side, and 0
            // at (15,20), the midpoint on the line.
            Assert.Equal(new[] { 1, -1, 0 }, new[] { line.DotOverLine(new PointF(30, 0)), line.DotOverLine(new PointF(0, 40)), line.DotOverLine(new PointF(15, 20)) }.Select(Math.Sign));
            LYLine turned = new LYLine(new PointF(10, 10), 20, 90);
            // Start, length 20 and angle 90 end at (10,30); X2 is rounded because the cosine of
            // 90° in floating point is not exactly zero.
            Assert.Equal(new PointF(10, 30), new PointF((float)Math.Round(turned.X2), turned.Y2));
            // A default line yields no path.
            Assert.Null(new LYLine().CreatePath());
            Assert.NotNull(line.Add(new PointF(60, 0), 5));
            // The corner of (0,0), (20,0), (20,20) with radius 4 is the quarter arc from (16,0) to (20,4).
            GraphicsPath corner = new LYLine(new PointF(0, 0), new PointF(20, 0)).Add(new PointF(20, 20), 4);
            // No point may lie below the line and left of x 16, where the arc starts.
            Assert.DoesNotContain(corner.PathPoints, p => p.X < 15.9f && p.Y > 0.1f);

            Point[] square = { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) };
            // (5,5) is inside the square and (15,5) outside.
            Assert.True(LYPolygon.IsInPolygon(square, new Point(5, 5)));
            Assert.False(LYPolygon.IsInPolygon(square, new Point(15, 5)));
        }

        /// <summary>
        /// Used only to check that a handle is already destroyed: destroying it a second time
        /// returns false.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr icon);

        // An .ico whose n-th image is 16 << n pixels wide, 32 bits, all of the n-th colour.
        static byte[] Ico(params Color[] colors)
        {
            MemoryStream ico = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ico);
            // Header: reserved 0, type 1, then the image count.
            writer.Write(new short[] { 0, 1, (short)colors.Length }.SelectMany(BitConverter.GetBytes).ToArray());
            // Sides double per image: 16 for the first colour, 32 for the second.
            int[] sides = colors.Select((c, i) => 16 << i).ToArray();
            // Data starts after the 6-byte header and a 16-byte entry per image; for two images
            // the first sits at 38 and the second at 38 + 1128 = 1166, as a 16-pixel image takes
            // 40 + 1024 + 64 bytes.
            int offset = 6 + 16 * colors.Length;
            foreach (int side in sides)
            {
                writer.Write(new byte[] { (byte)side, (byte)side, 0, 0, 1, 0, 32, 0 });
                writer.Write(40 + 4 * side * side + 4 * side);
                writer.Write(offset);
                offset += 40 + 4 * side * side + 4 * side;
            }
            for (int i = 0; i < colors.Length; i++)
            {
                // Ten ints make the 40-byte header: size, width, doubled height, the plane and bit
                // fields, then zeros.
                writer.Write(new[] { 40, sides[i], 2 * sides[i], 0x200001, 0, 0, 0, 0, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
                // ToArgb written little-endian gives blue, green, red, alpha bytes, the order of
                // 32-bit image pixels.
                writer.Write(Enumerable.Repeat(colors[i].ToArgb(), sides[i] * sides[i]).SelectMany(BitConverter.GetBytes).ToArray());
                // An all-zero mask leaves every pixel shown.
                writer.Write(new byte[4 * sides[i]]);
            }
            return ico.ToArray();
        }

        [Fact]
        public void IconsAreReadFromFilesExtensionsFoldersAndTheShell()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "icons")).FullName;
            string ico = Path.Combine(folder, "x.ico");
            File.WriteAllBytes(ico, Ico(Color.Red, Color.Blue));
            File.WriteAllText(Path.Combine(folder, "x.cs"), "class X { static void Main() { } }");
            // Builds an exe whose icon resources come from x.ico.
            Process.Start(new ProcessStartInfo("mcs", "-win32icon:x.ico -out:x.exe x.cs") { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
            // Registers the extension with the icon path and index 0, so LYIcon("oaicon") reaches
            // the same file.
            LYRegistry.SetValue("ClassesRoot/.oaicon", null, "OpenApi.Icon");
            LYRegistry.SetValue("ClassesRoot/OpenApi.Icon/DefaultIcon", null, ico + ",0");
            // This folder's desktop.ini names the icon by a relative path with CRLF; the Pictures
            // one names the exe by full path with LF and no index.
            File.WriteAllText(Path.Combine(folder, "desktop.ini"), "[.ShellClassInfo]\r\nIconResource=./x.ico,0\r\n");
            string pictures = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Pictures")).FullName;
            File.WriteAllText(Path.Combine(pictures, "desktop.ini"), "[.ShellClassInfo]\nIconResource=" + Path.Combine(folder, "x.exe"));

            // The best size of each: 16 is red, 32 blue.
            foreach (LYIcon icon in new[] { new LYIcon(ico), new LYIcon(Path.Combine(folder, "x.exe")), new LYIcon("oaicon"), new LYIcon(folder), new LYIcon(CSIDL.CSIDL_MYPICTURES) })
            {
                // Each source yields the same two-image group.
                Assert.Equal(2, icon.IconGroup[0].Icons.Length);
                Assert.Equal(new Size(16, 16), icon.CreateIcon(16, 16).Size);
                Bitmap small = icon.CreateImage(16, 16), large = icon.CreateImage(32, 32);
                Assert.Equal(new Size(32, 32), large.Size);
                // A 16 request picks the red 16-pixel image and 32 the blue one.
                Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, new[] { small.GetPixel(8, 8).ToArgb(), large.GetPixel(8, 8).ToArgb() });
                // Both images are more than three times as wide as 5: the smaller one is taken.
                Assert.Equal(Color.Red.ToArgb(), icon.CreateImage(5, 5).GetPixel(2, 2).ToArgb());
            }

            Assert.Equal((IntPtr)0x1001, LYIcon.GetSystemSmallIconList());
            Assert.Equal((IntPtr)0x1000, LYIcon.GetSystemLargeIconList());
            // Handles come from an icon file, a .cs file with no icon of its own, and the desktop
            // folder.
            IntPtr[] handles = { LYIcon.ExtraIcon(ico, 32, 32), LYIcon.ExtraIcon(Path.Combine(folder, "x.cs"), 16, 16), LYIcon.ExtraIcon(CSIDL.CSIDL_DESKTOP, 16, 16) };
            // A missing file gives a zero handle.
            Assert.Equal(IntPtr.Zero, LYIcon.ExtraIcon(Path.Combine(folder, "none.ico"), 32, 32));
            foreach (IntPtr handle in handles)
            {
                Assert.NotEqual(IntPtr.Zero, handle);
                LYIcon.DestoryIcon(handle);
                // After DestoryIcon the handle is already gone, so destroying it again fails.
                Assert.False(DestroyIcon(handle));
            }
        }

        [Fact]
        public void GraphicsDrawOnAWindow()
        {
            // A fixed position keeps the form where the screen copy below reads.
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(10, 10), Size = new Size(200, 150) })
            {
                form.Show();
                // Processes pending messages so the form has painted before the rectangle is drawn
                // over it.
                Application.DoEvents();
                using (LYGraphics g = LYGraphics.FromHwnd(form.Handle))
                {
                    g.DrawRectangle(new RectangleF(0, 0, 50, 50), LYStyle.FromColor(Color.Red));
                    // Flush sends pending drawing to the window before the screen is copied.
                    g.Graphics.Flush();
                }
                Bitmap shot = new Bitmap(60, 60);
                // Copies 60 × 60 pixels from the client area's top-left corner on screen.
                using (Graphics g = Graphics.FromImage(shot)) { g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, shot.Size); }
                Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(25, 25).ToArgb());
                // (25,25) lies in the red square; (55,55) is past it and shows the form's
                // background.
                Assert.Equal(form.BackColor.ToArgb(), shot.GetPixel(55, 55).ToArgb());
            }
        }
    }
}
