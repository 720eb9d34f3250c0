/*
 * Holds what is needed to draw one element, fill, border, font, text colour, alignment and
 * rendering quality, and offers factory methods that turn colour lists into ready styles. In
 * FromColor and FromForeColor one colour gives a solid fill and several a linear blend whose
 * colour list is a copy of the array. Each factory starts from the constructor's defaults and
 * changes only the fields it concerns. Clone copies the drawing objects so the copy can be changed
 * on its own.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 绘图样式
    /// </summary>
    public class LYStyle
    {
        #region Properties
        /// <summary>
        /// 基础颜色(用于绘制背景颜色的调整)
        /// <remarks>内部属性，此值不会自动计算与赋值</remarks>
        /// </summary>
        internal Color BaseColor
        {
            // Picks the middle entry of FillBlend.Colors, or BackgroundColor when the list is
            // empty: 3 colours give index 1 and 1 colour gives index 0.
            get
            {
                Color color;

                //设置background
                if (FillBlend.Colors.Count > 0)
                {
                    //中间点
                    int mid = (int)((FillBlend.Colors.Count - 1f) / 2f).Round();

                    color = FillBlend.Colors[mid];
                }
                else
                {
                    color = BackgroundColor;
                }
                return color;
            }
        }
        /// <summary>
        /// 字体渲染
        /// </summary>
        public TextRenderingHint TextRendering { get; set; }
        /// <summary>
        /// 字体
        /// </summary>
        public Font Font { get; set; }

        /// <summary>
        /// 应用于NORTH与SOUTH方向上的文字的行距。
        /// 这个值指定两行之间的距离。这个距离是通过增加或减少文本本身的规则
        /// </summary>
        /// <remarks>上下之间的间距(NORTH|SOUTH,单位PX)。</remarks>
        public int Spacing { get; set; }

        /// <summary>
        /// 字体是否旋转
        /// </summary>
        public float FontRotate { get; set; }

        /// <summary>
        /// 文本段落内容格式与渐变色
        /// </summary>
        public LYBlendStyle FontBlend { get; set; }

        /// <summary>
        /// 字符串格式
        /// <remarks>此格式包含文本布局信息(如对齐方式)和显示操作(如省略号插入和国家标准C数字替换)。
        /// 文本显示的方向与垂直和水平定位文本的流矩形位置有关。此类不能继承。</remarks>
        /// </summary>
        public StringFormat Format { get; set; }

        /// <summary>
        /// 边框样式
        /// </summary>
        public LYLineStyle Border { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public Color ForeColor { get; set; }
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackgroundColor { get; set; }


        /// <summary>
        /// 背景混合颜色
        /// </summary>
        public LYBlendStyle FillBlend { get; set; }

        /// <summary>
        /// 背景图
        /// </summary>
        public Image BackgroundImage { get; set; }

        /// <summary>
        /// 布局方式
        /// </summary>
        public LYImageLayout Layout { get; set; }

        /// <summary>
        /// 呈现质量
        /// </summary>
        public SmoothingMode SmoothingMode { get; set; }



        #endregion

        #region Constructors
        /// <summary>
        /// Each instance gets fresh Border, FillBlend, FontBlend, Font and StringFormat objects, so
        /// two new styles do not share them.
        /// </summary>
        public LYStyle()
        {

            this.Border = new LYLineStyle();
            this.SmoothingMode = SmoothingMode.HighQuality;

            this.BackgroundColor = Color.Transparent;
            this.FillBlend = new LYBlendStyle(LYBlendMode.Solid, 0);


            this.Layout = LYImageLayout.None;
            this.BackgroundImage = null;

            this.TextRendering = TextRenderingHint.ClearTypeGridFit;
            this.Font = new Font("宋体", 9);
            this.Spacing = 0;
            //没有颜色将无法看见
            this.ForeColor = Color.Black;
            this.FontBlend = new LYBlendStyle();
            this.FontRotate = 0.0f;

            // Text defaults to near alignment on one line, cut with an ellipsis when it does not
            // fit; SetTextAlign later changes only the two alignment settings.
            this.Format = new StringFormat();
            this.Format.Alignment = StringAlignment.Near;
            this.Format.Trimming = StringTrimming.EllipsisCharacter;
            this.Format.FormatFlags = StringFormatFlags.NoWrap;
        }
        #endregion

        #region StaticMethods
        /// <summary>
        /// 根据边框颜色返回样式
        /// </summary>
        /// <param name="color"></param>
        public static LYStyle FromBorderColor(Color color)
        {
            // Everything except the border keeps the constructor defaults.
            return new LYStyle()
            {
                Border = new LYLineStyle(color)
            };
        }
        /// <summary>
        /// 获取背景混合风格
        /// </summary>
        /// <param name="borderColor">边框颜色</param>
        /// <param name="rotate">旋转角度(360°)</param>
        /// <param name="bgColors">多种背景混合后的颜色</param>
        /// <returns></returns>
        public static LYStyle FromColor(
            Color borderColor,
            float rotate,
            params Color[] bgColors
        )
        {
            LYStyle style = new LYStyle();

            // After the border, two or more colours give a linear blend at the given angle over a
            // copy of the array, and one colour gives a solid fill from bgColors[0]; an empty
            // array fails when bgColors[0] is read.
            style.Border = new LYLineStyle(borderColor);


            //修改背景色
            if (bgColors.Length > 1)
            {
                style.FillBlend.Mode = LYBlendMode.Linear;
                style.FillBlend.Rotate = rotate;

                style.FillBlend.Colors = bgColors.ToList();
            }
            else
            {
                style.FillBlend.Mode = LYBlendMode.Solid;
                style.BackgroundColor = bgColors[0];
            }
            return style;
        }
        /// <summary>
        /// 获取背景填充风格
        /// </summary>
        /// <param name="rotate">旋转角度(360°)</param>
        /// <param name="bgColors">多种背景混合后的颜色</param>
        /// <returns></returns>
        public static LYStyle FromColor(
            float rotate,
            params Color[] bgColors
        )
        {
            // Same as the full overload with a transparent border colour.
            return FromColor(Color.Transparent, rotate, bgColors);
        }
        /// <summary>
        /// 获取背景填充风格
        /// <remarks>默认旋转90度</remarks>
        /// </summary>
        /// <param name="bgColors">多种背景混合后的颜色</param>
        /// <returns></returns>
        public static LYStyle FromColor(
            params Color[] bgColors
        )
        {
            // Transparent border and a 90-degree blend.
            return FromColor(Color.Transparent, 90, bgColors);
        }
        /// <summary>
        /// 获取前景色
        /// </summary>
        /// <param name="rotate">旋转角度(360°)</param>
        /// <param name="colors">颜色集合</param>
        public static LYStyle FromForeColor(float rotate, params Color[] colors)
        {
            LYStyle style = new LYStyle();

            // Exactly one colour gives solid text in that colour; any other count, including none,
            // gives a linear text blend over a copy of the array at the given angle.
            if (colors.Length == 1)
            {
                style.FontBlend.Mode = LYBlendMode.Solid;
                style.ForeColor = colors[0];
            }
            else
            {
                style.FontBlend.Mode = LYBlendMode.Linear;

                style.FontBlend.Colors = colors.ToList();
                style.FontBlend.Rotate = rotate;
            }
            return style;
        }
        public static LYStyle FromBlend(LYBlendStyle blend)
        {
            // Stores the caller's blend object itself, so later changes to it show in this style.
            LYStyle style = new LYStyle();
            style.FillBlend = blend;

            if (blend.Mode == LYBlendMode.Solid)
            {
                // For a solid blend the background is the middle blend colour, or the default
                // transparent background when the blend has no colours.
                style.BackgroundColor = style.BaseColor;
            }
            return style;
        }
        /// <summary>
        /// 创建文本样式
        /// </summary>
        /// <param name="font">字体</param>
        /// <param name="align">字体的对齐方式</param>
        /// <param name="rotate">旋转角度(360°)</param>
        /// <param name="colors">颜色集合</param>
        /// <returns></returns>
        /// <remarks>
        /// 1.Linear-直线型颜色渐变;
        /// 2.Center-中心型颜色渐变;
        /// 3.Solid-纯色 </remarks>
        public static LYStyle CreateTextStyle(Font font, ContentAlignment align, float rotate, params Color[] colors)
        {
            // Colours and angle go through FromForeColor; the font is the caller's object, not a
            // copy, and alignment is applied last.
            LYStyle s = LYStyle.FromForeColor(rotate, colors);

            s.Font = font;
            s.TextRendering = TextRenderingHint.ClearTypeGridFit;
            s.Format.Trimming = StringTrimming.EllipsisCharacter;
            s.SetTextAlign(align);

            return s;
        }
        /// <summary>
        /// 创建文本样式
        /// </summary>
        /// <param name="font">字体</param>
        /// <param name="align">字体的对齐方式</param>
        /// <param name="colors">颜色集合</param>
        /// <returns></returns>
        public static LYStyle CreateTextStyle(Font font, ContentAlignment align, params Color[] colors)
        {
            return CreateTextStyle(font, align, 90, colors);
        }
        /// <summary>
        /// 创建文本样式
        /// </summary>
        /// <param name="font">字体</param>
        /// <param name="colors">颜色集合</param>
        /// <returns></returns>
        public static LYStyle CreateTextStyle(Font font, params Color[] colors)
        {
            // Centres the text both ways and uses a 90-degree blend.
            return CreateTextStyle(font, ContentAlignment.MiddleCenter, 90.0f, colors);
        }
        /// <summary>
        ///  创建线性样式
        /// <remarks>渐变的时候需要传三种颜色,线性渐变有三种填充模式</remarks>
        /// </summary>
        /// <param name="fillMode">填充模式</param>
        /// <param name="borderLine">外框风格(无,单线,双线)</param>
        /// <param name="colors">混合背景颜色</param>
        /// <returns></returns>
        public static LYStyle CreateLinearStyle(
            LYBorderLineStyle borderLine,
            LYFillMode fillMode,
            params Color[] colors
        )
        {
            LYStyle style = new LYStyle();

            // Math.Round rounds halves to even: 3 colours give 1, 4 give round(1.5) = 2, 2 give
            // round(0.5) = 0. An empty array fails at colors[mid].
            int mid = (int)Math.Round((colors.Length - 1) / 2.0);

            Color baseColor = colors[mid];

            // Any style other than None gets a new border in the colour
            // LYColor.GetBorderDarkerColor returns for the middle colour; None keeps the default
            // border. The line style is set in both cases.
            if (borderLine != LYBorderLineStyle.None)
            {
                style.Border = new LYLineStyle(LYColor.GetBorderDarkerColor(colors[mid]));
            }
            style.Border.BorderLineStyle = borderLine;


            //修改背景色
            if (fillMode == LYFillMode.Solid)
            {
                // Solid mode uses only the middle colour.
                style.FillBlend.Mode = LYBlendMode.Solid;
                style.BackgroundColor = baseColor;
            }
            else
            {
                style.FillBlend.Mode = LYBlendMode.Linear;
                style.FillBlend.Rotate = 90;

                // Several colours become the blend list as given; a single colour is expanded
                // instead.
                if (colors.Length > 1)
                {
                    style.FillBlend.Colors = colors.ToList();
                }
                else
                {

                    // From one colour the list becomes lighterColor (Lighter(1.2f)) then the
                    // colour itself, and Strip mode appends darkColor (Lighter(1.1f)) as a third
                    // stop; other non-solid modes keep two stops.
                    LYHLSColor hsl = new LYHLSColor(baseColor);
                    Color lighterColor = hsl.Lighter(1.2f);
                    Color darkColor = hsl.Lighter(1.1f);

                    style.FillBlend.Colors.Add(lighterColor);
                    style.FillBlend.Colors.Add(baseColor);

                    if (fillMode == LYFillMode.Strip)
                    {
                        style.FillBlend.Colors.Add(darkColor);
                    }
                }
            }
            return style;

        }
        /// <summary>
        /// 创建线性样式
        /// <remarks>渐变的时候需要传三种颜色</remarks>
        /// </summary>     
        /// <param name="borderLine">外框风格(无,单线,双线)</param>
        /// <param name="colors">混合背景颜色</param>
        /// <returns></returns>
        public static LYStyle CreateLinearStyle(
            LYBorderLineStyle borderLine,
            params Color[] colors
        )
        {
            return CreateLinearStyle(borderLine, LYFillMode.Strip, colors);
        }
        /// <summary>
        /// 创建线性样式
        /// <remarks>渐变的时候需要传三种颜色,线性渐变有三种填充模式</remarks>
        /// </summary>
        /// <param name="colors">混合背景颜色</param>
        /// <returns></returns>
        public static LYStyle CreateLinearStyle(
            params Color[] colors
        )
        {
            // Several colours give a 90-degree linear blend with the default border; one colour
            // goes through the full overload with no border and Strip mode, so it becomes a
            // three-stop blend from that colour. An empty array fails at colors[0].
            LYStyle style = new LYStyle();
            if (colors.Length > 1)
            {
                style.FillBlend.Mode = LYBlendMode.Linear;
                style.FillBlend.Rotate = 90;
                style.FillBlend.Colors = colors.ToList();
            }
            else
            {
                style = CreateLinearStyle(LYBorderLineStyle.None, LYFillMode.Strip, colors[0]);
            }
            return style;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 设置文本对齐方式
        /// </summary>
        /// <param name="align"></param>
        public void SetTextAlign(ContentAlignment align)
        {
            // Matches the enum name, whose first word is the vertical part and last word the
            // horizontal part: MiddleRight sets LineAlignment Center and Alignment Far. A value
            // whose name matches none of these leaves the format unchanged.
            if (align.ToString().StartsWith("Top"))
            {
                this.Format.LineAlignment = StringAlignment.Near;
            }
            if (align.ToString().StartsWith("Middle"))
            {
                this.Format.LineAlignment = StringAlignment.Center;
            }
            if (align.ToString().StartsWith("Bottom"))
            {
                this.Format.LineAlignment = StringAlignment.Far;
            }

            if (align.ToString().EndsWith("Left"))
            {
                this.Format.Alignment = StringAlignment.Near;
            }
            if (align.ToString().EndsWith("Center"))
            {
                this.Format.Alignment = StringAlignment.Center;
            }
            if (align.ToString().EndsWith("Right"))
            {
                this.Format.Alignment = StringAlignment.Far;
            }
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public LYStyle Clone()
        {
            // Starts from a new style, so every field first holds the constructor defaults and is
            // then overwritten; image, border, blends, font and format are cloned so the copy can
            // change without touching this style.
            return new LYStyle()
            {
                SmoothingMode = this.SmoothingMode,
                BackgroundColor = this.BackgroundColor,
                BackgroundImage = this.BackgroundImage == null ? null : (Image)this.BackgroundImage.Clone(),
                Border = (LYLineStyle)this.Border.Clone(),
                FillBlend = (LYBlendStyle)this.FillBlend.Clone(),
                Layout = this.Layout,
                TextRendering = this.TextRendering,
                Font = (Font)this.Font.Clone(),
                Format = (StringFormat)this.Format.Clone(),
                Spacing = this.Spacing,
                FontBlend = (LYBlendStyle)this.FontBlend.Clone(),
                FontRotate = this.FontRotate,
                ForeColor = this.ForeColor
            };
        }
        #endregion
    }
}
