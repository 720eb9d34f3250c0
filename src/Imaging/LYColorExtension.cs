/*
 * Extension methods that test a color for empty or transparent, parse color text, and forward
 * gray, lighter and darker conversions to LYColor. ToColor reads hex text differently from
 * LYColor.FromColorName: it forces the text to exactly six digits after '#' and slices fixed
 * two-character channels.
 */
using System;
using System.Drawing;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 颜色扩展
    /// </summary>
    public static class LYColorExtension
    {
        /// <summary>
        /// 判断颜色是否为空或为透明颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool IsEmptyOrTransparent(this Color color)
        {
            // Color equality also compares the known-color state and name, so this matches
            // Color.Transparent itself, not every color whose alpha is 0.
            return color.IsEmpty || color == Color.Transparent;
        }

        /// <summary>
        /// 将字符串转换为颜色或系统颜色
        /// </summary>
        /// <param name="colorString"></param>
        /// <returns></returns>
        public static Color ToColor(this string colorString)
        {
            Color result;
            // An empty string fails here because Substring(0, 1) needs at least one character.
            if (colorString.Substring(0, 1) == "#")
            {
                if (colorString.Length < 7)
                {
                    // Short hex is padded with zeros and long hex cut to '#' plus six digits:
                    // '#F0A' becomes '#F0A000', read as (240,160,0).
                    colorString = colorString.PadRight(7, '0');
                }
                if (colorString.Length > 7)
                {
                    colorString = colorString.Substring(0, 7);
                }
                int r = Convert.ToInt32(colorString.Substring(1,2),16);
                int g = Convert.ToInt32(colorString.Substring(3, 2), 16);
                int b = Convert.ToInt32(colorString.Substring(5, 2), 16);
                result = Color.FromArgb(r, g, b);
            }
            else
            {
                // Text without a leading '#' goes to Color.FromName unchanged.
                result = Color.FromName(colorString);
            }
            return result;
        }

        /// <summary>
        /// 返回一个颜色的灰度
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color ToGrayColor(this Color color)
        {
            return LYColor.GetGrayColor(color);
        }

        /// <summary>
        /// 返回一个颜色的淡色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color ToLighterColor(this Color color)
        {
            // The parameterless form uses LYColor's factor of 1.8.
            return LYColor.GetLighterColor(color);
        }

        /// <summary>
        /// 返回一个颜色的淡色
        /// </summary>
        /// <param name="color"></param>
        /// <param name="perLighter"></param>
        /// <returns></returns>
        public static Color ToLighterColor(this Color color, float perLighter)
        { 
            return LYColor.GetLighterColor(color, perLighter);
        }

        /// <summary>
        /// 返回一个颜色的暗色
        /// </summary>
        /// <param name="color"></param>
        /// <param name="perDarker"></param>
        /// <returns></returns>
        public static Color ToDarkerColor(this Color color, float perDarker)
        {
            return LYColor.GetDarkerColor(color, perDarker);
        }
    }
}
