/*
 * Holds the pen settings (width, colour, dash pattern) and the border kind that LYLine.Draw uses.
 * The parameterless constructor makes size 0, Color.Empty and BorderLineStyle None, which Draw
 * skips entirely. Every other constructor sets Single and fills anything not given with size 1,
 * Color.Black or DashStyle.Solid. Clone returns a memberwise copy.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 线条的样式(LineStyle)
    /// </summary>
    public class LYLineStyle : ICloneable
    {
        /// <summary>
        /// 线条大小
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 线条颜色
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// 线条样式
        /// </summary>
        public DashStyle DashStyle { get; set; }

        /// <summary>
        /// 线条边框类型
        /// </summary>
        public LYBorderLineStyle BorderLineStyle { get; set; }

        /// <summary>
        /// Chains to the three-argument constructor, which sets Single, then overwrites it with
        /// None.
        /// </summary>
        public LYLineStyle() : this(0, Color.Empty, DashStyle.Solid) { this.BorderLineStyle = LYBorderLineStyle.None; }
        public LYLineStyle(int size, Color color, DashStyle dashStyle) 
        {
            Size = size; Color = color; DashStyle = dashStyle; 
            this.BorderLineStyle = LYBorderLineStyle.Single; 
        }
        public LYLineStyle(int size, Color color) { Size = size; Color = color; DashStyle = DashStyle.Solid; this.BorderLineStyle = LYBorderLineStyle.Single; }
        public LYLineStyle(Color color, DashStyle dashStyle) { Size = 1; Color = color; DashStyle = dashStyle; this.BorderLineStyle = LYBorderLineStyle.Single; }
        public LYLineStyle(Color color) : this(1, color, DashStyle.Solid) { }
        public LYLineStyle(DashStyle dashStyle) : this(1, Color.Black, dashStyle) { }

        public object Clone()
        {
          return base.MemberwiseClone();
        }
    }
}
