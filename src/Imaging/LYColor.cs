/*
 * Static helpers that parse color names or hex text and derive random, gray, lighter, darker,
 * brightness-adjusted and interpolated colors. Lighter, darker and border shades are computed by
 * building an LYHLSColor from the input, and AdjustBrightness uses its static HSB2RGB routine.
 * GetLinearColors chains GetLighterColor and GetLinearColor into a gradient. Methods that build
 * their result with three-argument Color.FromArgb return fully opaque colors, so the input's alpha
 * is not carried over.
 */
using System;
using System.Drawing;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 颜色处理
    /// </summary>
    public static class LYColor
    {
        /// <summary>
        /// 根据颜色名称返回系统颜色，如果是#开通，则返回16进制颜色
        /// </summary>
        /// <param name="colorName"></param>
        /// <returns></returns>
        public static Color FromColorName(string colorName)
        {
            Color result=Color.Black;
            // Hex parsing is chosen only when '#' is the first character; anything else is looked
            // up as a known color name.
            if (colorName.IndexOf("#") == 0)
            {
                colorName = colorName.Substring(1);
                string[] parts = colorName.Split(2);
                // The first three pieces returned by the Split(2) extension are read as base-16
                // red, green and blue.
                result =Color.FromArgb(Convert.ToInt32(parts[0], 16), Convert.ToInt32(parts[1], 16), Convert.ToInt32(parts[2], 16));
            }
            else
            {
                result = Color.FromName(colorName);
            }
            return result;
        }

        #region 图片颜色处理
        /// <summary>
        /// 返回一个随机并且属性是省略属性的颜色
        /// </summary>
        /// <returns>System.Drawing.Color.</returns>
        public static Color GetRandomColor()
        {
            // A new Random is created on every call; pass one to the overload below to draw
            // several colors from one sequence.
            return LYColor.GetRandomColor(new Random());
        }

        /// <summary>
        /// 返回一个随机并且属性是省略属性的颜色
        /// </summary>
        /// <returns>System.Drawing.Color.</returns>
        public static Color GetRandomColor(Random r)
        {
            // Random.Next's upper bound is exclusive, so each component falls in 0..254.
            return Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));
        }

        /// <summary>
        /// 返回某颜色对应的灰度颜色，即R=G=B
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetGrayColor(Color color)
        {
            // Weighted luminance with weights summing to 1, so the result stays within 0..255;
            // pure red (255,0,0) gives 76.245, truncated to gray 76.
            float result = color.R * 0.299f + color.G * 0.587f + color.B * 0.114f;
            return Color.FromArgb((int)result, (int)result, (int)result);
        }

        /// <summary>
        /// 返回指定颜色的淡颜色
        /// </summary>
        /// <param name="color"></param>
        /// <param name="perLighter">淡的程度，取值在(1-100]，建议启始值1.8</param>
        /// <returns></returns>
        public static Color GetLighterColor(Color color, float perLighter)
        {
            LYHLSColor lhc = new LYHLSColor(color);
            return lhc.Lighter(perLighter);
        }

        /// <summary>
        /// 返回指定颜色的淡颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetLighterColor(Color color)
        {
            // 1.8 is the lightening factor used by this overload and, through it, by
            // GetLinearColors.
            return LYColor.GetLighterColor(color, 1.8f);
        }
        /// <summary>
        /// 返回指定颜色的暗颜色
        /// </summary>
        /// <param name="color"></param>
        /// <param name="perDarker">暗的程度，取值在(1-100]，建议值300-400</param>
        /// <returns></returns>
        public static Color GetDarkerColor(Color color, float perDarker)
        {
            LYHLSColor lhc = new LYHLSColor(color);
            return lhc.Darker(perDarker);
        }

        /// <summary>
        /// 根据颜色生成适当的RGB颜色,基于HSB模型
        /// </summary>
        /// <param name="color">指定的颜色</param>
        /// <param name="y">亮度</param>
        public static Color AdjustBrightness(Color color, int y)
        {
            // y is clamped to 0..240 and then divided by 240, so 120 becomes a brightness of 0.5;
            // hue and saturation come from the input color.
            if (y < 0)
            {
                y = 0;
            }
            if (y > 240)
            {
                y = 240;
            }
            int r, g, b;
            LYHLSColor.HSB2RGB(color.GetHue(), color.GetSaturation(), (float)y / 240, out r, out g, out b);
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// 计算两种颜色渐变时某阶段的颜色过渡过程(不考虑Alpha)
        /// </summary>
        /// <param name="colorUp">被渐变的颜色</param>
        /// <param name="colorDn">被渐变的颜色</param>
        /// <param name="i">当前被渐变的阶段,用百分比表示(0-1),0表示初阶段,返回ColorUp值,1表示顶阶段,返回ColorDn</param>
        /// <returns></returns>
        public static Color GetLinearColor(Color colorUp, Color colorDn, float i)
        {
            int r = colorDn.R - colorUp.R;
            int g = colorDn.G - colorUp.G;
            int b = colorDn.B - colorUp.B;
            // Linear interpolation per channel, truncated toward zero: from (0,0,0) to
            // (200,100,50) at i = 0.5 gives (100,50,25). An i outside 0..1 can push a channel
            // beyond 0..255, which Color.FromArgb rejects with an exception.
            int nRed = (int)(colorUp.R + i * r);
            int nGreen = (int)(colorUp.G + i * g);
            int nBlue = (int)(colorUp.B + i * b);
            return Color.FromArgb(nRed, nGreen, nBlue);
        }

        /// <summary>
        /// 获取一个具有普通颜色过度的颜色数组
        /// </summary>
        /// <param name="color">主色</param>
        /// <param name="colorNumber">颜色的数量</param>
        /// <returns></returns>
        public static Color[] GetLinearColors(Color color, int colorNumber)
        {
            Color[] colors = new Color[colorNumber];
            Color lightColor = LYColor.GetLighterColor(color);
            for (int i = 0; i < colorNumber; i++)
            {
                // Fractions run from 0 to 1, so the first entry is the color itself and the last
                // its lighter shade; 5 colors use 0, 0.25, 0.5, 0.75, 1.
                colors[i] = LYColor.GetLinearColor(color, lightColor, (float)i / (float)(colorNumber - 1));
            }
            return colors;
        }

        /// <summary>
        /// 获取形成3D立体效果边框颜色的较暗的颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetBorderDarkerColor(Color color)
        {
            LYHLSColor hls = new LYHLSColor(color);
            int newLum = hls.NewLuma(-333, true);
            // Only a tenth of the way toward the luminosity from NewLuma is kept: from 120 toward
            // 20 this gives 120 + (-10) = 110. Saturation is also halved and truncated.
            newLum = hls.Luminosity + (int)((newLum - hls.Luminosity) * 0.1);
            return hls.ColorFromHLS(hls.Hue, newLum, (int)(hls.Saturation / 2f));
        }

        /// <summary>
        /// 获取形成3D立体效果边框颜色的较亮的颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetBorderLighterColor(Color color)
        {
            // A factor of 0.9 is passed instead of the 1.8 used by GetLighterColor(Color).
            return LYColor.GetLighterColor(color, 0.9f);
        }
        #endregion
    }
}
