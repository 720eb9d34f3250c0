/*
 * Reads display facts through Windows Forms: the primary screen's colour depth and the system's
 * large and small icon sizes. Each method forwards to Screen or SystemInformation, so values
 * reflect the system settings at call time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OpenApi
{
    /// <summary>
    /// 系统显示信息
    /// </summary>
    public static class LYSystemInfo
    {
        /// <summary>
        /// 返回主屏幕每个像素的颜色位数
        /// </summary>
        public static int GetBitsPerPixel()
        {
            return Screen.PrimaryScreen.BitsPerPixel;
        }

        /// <summary>
        /// 返回系统大图标的尺寸
        /// </summary>
        public static Size GetLargeIconSize()
        {
            return SystemInformation.IconSize;
        }

        /// <summary>
        /// 返回系统小图标的尺寸
        /// </summary>
        public static Size GetSmallIconSize()
        {
            return SystemInformation.SmallIconSize;
        }
    }
}
