/*
 * A factory of ready-made LYStyle presets: text styles, a validation-code image style, gradient
 * fill styles and border styles. Each getter builds a new LYStyle, and a new Font where one is
 * used, on every read, so callers get independent objects and own any Font they receive. The hex
 * strings are turned into Colors through the ToColor extension. The arguments passed to FromColor
 * and FromBorderColor are used as they stand.
 */
using System.Drawing;
using System.Drawing.Text;

namespace OpenApi.Imaging
{
    public static class LYNamedStyle
    {
        /// <summary>
        /// 控件文字样式
        /// </summary>
        public static LYStyle ControlText
        {
            get {
                // A new Font is created on every read, and a Font holds a GDI+ handle, so each
                // read allocates one.
                return LYStyle.CreateTextStyle(new Font("宋体", 9), SystemColors.ControlText);
            }
        }

        /// <summary>
        /// 禁用样式
        /// </summary>
        public static LYStyle GrayText
        {
            get
            {
                return LYStyle.CreateTextStyle(new Font("宋体", 9), SystemColors.GrayText);
            }
        }

        /// <summary>
        /// 创建一个验证码图片样式
        /// </summary>
        public static LYStyle ValidateCodeStyle
        {
            get
            {
                // Font, TextRendering and BackgroundColor are assigned. The nested FontBlend = {
                // ... } form sets Rotate and Mode on the FontBlend object the new LYStyle already
                // holds rather than assigning a new one.
                return new LYStyle
                {
                    Font = new Font("Arial", 20, FontStyle.Italic),
                    TextRendering = TextRenderingHint.AntiAlias,
                    FontBlend = { Rotate = 30, Mode = LYBlendMode.Linear },
                    BackgroundColor = Color.White
                };
            }
        }

        /// <summary>
        /// Office2007样式
        /// </summary>
        public static LYStyle Office2007
        {
            get
            {
                return LYStyle.FromColor("#FFEDA9".ToColor(), 90, new Color[] { "#FFF4C2".ToColor(), "#FFDF6A".ToColor(), "#FFE484".ToColor() });
            }
        }

        /// <summary>
        /// Office2007样式
        /// </summary>
        public static LYStyle Office2007Gray
        {
            get
            {
                return LYStyle.FromColor("#FFFFFF".ToColor(), 90, new Color[] { "#F7F7F8".ToColor(), "#E8E8E8".ToColor() });
            }
        }

        #region Border Style

        /// <summary>
        /// 控件边框样式
        /// </summary>
        public static LYStyle ControlBorder
        {
            get
            {
                // The border presets differ only in the colour passed to FromBorderColor.
                return LYStyle.FromBorderColor("#B3C7E1".ToColor());
            }
        }

        /// <summary>
        /// Office2007边框样式
        /// </summary>
        public static LYStyle Office2007Border
        {
            get
            {
                return LYStyle.FromBorderColor("#DDCF9B".ToColor());
            }
        }

        /// <summary>
        /// Office2007边框样式
        /// </summary>
        public static LYStyle Office2007GrayBorder
        {
            get
            {
                return LYStyle.FromBorderColor("#D9D9D9".ToColor());
            }
        }

        #endregion

    }
}
