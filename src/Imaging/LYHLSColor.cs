/*
 * Converts an RGB Color to hue, luminosity and saturation on a 0~240 scale and back, and derives
 * lighter or darker shades. Lighter and Darker scale a NewLuma adjustment, and ColorFromHLS maps
 * 0~240 values back through HSB2RGB, which works in degrees and fills each channel with _HueToRGB.
 */
using System;
using System.Drawing;

namespace OpenApi.Imaging
{
    /// <summary>
    /// HLS颜色(色调、亮度、饱和度，取值均为0~240)
    /// </summary>
    public class LYHLSColor
    {
        #region Properties
        /// <summary>
        /// 色调(0~240)
        /// </summary>
        public int Hue { get; private set; }

        /// <summary>
        /// 亮度(0~240)
        /// </summary>
        public int Luminosity { get; private set; }

        /// <summary>
        /// 饱和度(0~240)
        /// </summary>
        public int Saturation { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// 根据RGB颜色构造
        /// </summary>
        /// <param name="color"></param>
        public LYHLSColor(Color color)
        {
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float l = (max + min) / 2;
            float d = max - min;
            float h = 0, s = 0;
            if (d > 0)
            {
                // Chroma over max+min for dark colours and over 2-max-min for light ones keeps
                // saturation within 0~1.
                s = l <= 0.5f ? d / (max + min) : d / (2 - max - min);
                // Hue is counted in sixths of the circle: red-dominant colours sit near 0, green
                // near 2 and blue near 4.
                if (max == r) h = (g - b) / d;
                else if (max == g) h = 2 + (b - r) / d;
                else h = 4 + (r - g) / d;
                // Red-dominant colours with blue above green come out negative and wrap, e.g. -0.5
                // becomes 5.5.
                if (h < 0) h += 6;
            }
            // One sixth of the colour circle is 40 on the 0~240 scale.
            this.Hue = (int)Math.Round(h * 40) % 240;
            // Pure red traces to l 0.5, d 1, s 1 and h 0, giving Hue 0, Luminosity 120 and
            // Saturation 240.
            this.Luminosity = (int)Math.Round(l * 240);
            this.Saturation = (int)Math.Round(s * 240);
        }
        #endregion

        #region Methods
        /// <summary>
        /// 返回亮度调整后的值
        /// </summary>
        /// <param name="luminosity">调整量(千分比)，正数变亮，负数变暗</param>
        /// <param name="scale">true按剩余亮度的比例调整，false按全范围(240)调整</param>
        /// <returns></returns>
        public int NewLuma(int luminosity, bool scale)
        {
            int lum = this.Luminosity;
            if (scale)
            {
                // Positive moves that share of the way to white, negative that share of the way to
                // black: -333 keeps two thirds of the luminosity.
                lum = luminosity > 0 ? lum + (240 - lum) * luminosity / 1000 : lum * (1000 + luminosity) / 1000;
            }
            else
            {
                // Unscaled, the per-mille amount applies to the whole 240 range with integer
                // truncation: 500 adds 120, while 4 adds 0.
                lum += luminosity * 240 / 1000;
            }
            // Unscaled moves and amounts beyond ±1000 can overshoot, so the result is clamped to
            // 0~240.
            return Math.Max(0, Math.Min(240, lum));
        }

        /// <summary>
        /// 返回较淡的颜色
        /// </summary>
        /// <param name="perLighter">淡的程度，1.8表示向白色靠近剩余亮度的90%</param>
        /// <returns></returns>
        public Color Lighter(float perLighter)
        {
            // NewLuma(500, true) is halfway to white, so perLighter 2 reaches 240; from 120 that
            // point is 180, and 1.8 gives 120 + 108 = 228.
            int lum = this.Luminosity + (int)((this.NewLuma(500, true) - this.Luminosity) * perLighter);
            return this.ColorFromHLS(this.Hue, lum, this.Saturation);
        }

        /// <summary>
        /// 返回较暗的颜色
        /// </summary>
        /// <param name="perDarker">暗的程度，1表示亮度减少三分之一</param>
        /// <returns></returns>
        public Color Darker(float perDarker)
        {
            // NewLuma(-333, true) keeps 667/1000 of the luminosity: from 120 it is 80, so
            // perDarker 1 gives 80 and 3 gives 0.
            int lum = this.Luminosity - (int)((this.Luminosity - this.NewLuma(-333, true)) * perDarker);
            return this.ColorFromHLS(this.Hue, lum, this.Saturation);
        }

        /// <summary>
        /// 根据色调、亮度、饱和度(0~240)返回RGB颜色，超出范围的亮度与饱和度取边界值
        /// </summary>
        public Color ColorFromHLS(int hue, int luminosity, int saturation)
        {
            int r, g, b;
            float l = Math.Max(0, Math.Min(240, luminosity)) / 240f;
            float s = Math.Max(0, Math.Min(240, saturation)) / 240f;
            // Multiplying by 1.5 turns 0~240 hue into degrees; hue is left unclamped because
            // HSB2RGB wraps it.
            LYHLSColor.HSB2RGB(hue * 1.5f, s, l, out r, out g, out b);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// 将色调(0~360)、饱和度(0~1)、亮度(0~1)转换为RGB，与Color.GetHue、GetSaturation、GetBrightness对应
        /// </summary>
        public static void HSB2RGB(float hue, float saturation, float brightness, out int r, out int g, out int b)
        {
            float q = brightness <= 0.5f ? brightness * (1 + saturation) : brightness + saturation - brightness * saturation;
            float p = 2 * brightness - q;
            float h = ((hue % 360) + 360) % 360 / 60f;
            // Red and blue sample the curve two sixths ahead of and behind green; pure red gives q
            // for red and p for green and blue.
            r = LYHLSColor._HueToRGB(p, q, h + 2);
            g = LYHLSColor._HueToRGB(p, q, h);
            b = LYHLSColor._HueToRGB(p, q, h - 2);
        }

        static int _HueToRGB(float p, float q, float h)
        {
            // h arrives within -2~8, so one wrap each way brings it into 0~6.
            if (h < 0) h += 6;
            if (h >= 6) h -= 6;
            float v = h < 1 ? p + (q - p) * h : h < 3 ? q : h < 4 ? p + (q - p) * (4 - h) : p;
            return (int)Math.Round(v * 255);
        }
        #endregion
    }
}
