using System;
using System.Drawing;
using OpenApi.Imaging;
using Xunit;

namespace OpenApi.Tests
{
    public class ImagingTests
    {
        [Fact]
        public void ColorsParseShadeAndBlend()
        {
            Assert.Equal(Color.FromArgb(255, 128, 0), LYColor.FromColorName("#FF8000"));
            Assert.Equal(Color.FromArgb(18, 0, 0), "#12".ToColor());
            Assert.Equal(Color.Red.ToArgb(), "Red".ToColor().ToArgb());
            Assert.Equal(Color.FromArgb(76, 76, 76), Color.Red.ToGrayColor());
            Color random = LYColor.GetRandomColor(new Random(1));
            Assert.True(random.R < 255 && random.G < 255 && random.B < 255);
            // Blue is H 160, L 120, S 240: 1.8 moves 90 % of the way to white, a darker of 1 keeps
            // two thirds of the luminosity, the dark border 10 % of that with half the saturation.
            Assert.Equal(Color.FromArgb(230, 230, 255), Color.Blue.ToLighterColor());
            Assert.Equal(Color.FromArgb(0, 0, 170), Color.Blue.ToDarkerColor(1));
            Assert.Equal(Color.FromArgb(62, 62, 185), LYColor.GetBorderDarkerColor(Color.Blue));
            Assert.Equal(Color.FromArgb(115, 115, 255), LYColor.GetBorderLighterColor(Color.Blue));
            Color brown = Color.FromArgb(200, 100, 50);
            Assert.Equal(Color.FromArgb(201, 100, 50), LYColor.AdjustBrightness(brown, 118));
            Assert.Equal(Color.FromArgb(100, 100, 100), LYColor.GetLinearColor(Color.Black, Color.FromArgb(200, 200, 200), 0.5f));
            Assert.Equal(new[] { Color.FromArgb(0, 0, 255), Color.FromArgb(115, 115, 255), Color.FromArgb(230, 230, 255) }, LYColor.GetLinearColors(Color.Blue, 3));
            Assert.True(Color.Transparent.IsEmptyOrTransparent() && !Color.Blue.IsEmptyOrTransparent());
        }
    }
}
