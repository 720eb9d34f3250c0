/*
 * Models a line segment by its two endpoints and derives its length, its direction angle, a path
 * for drawing, and the pieces needed to join it to a further point with a rounded corner.
 * Add(PointF, float) calls GetAddDatas, which orients the two segments, works out the arc's
 * bounding square and its start and sweep angles, and shortens both segments by the arc's tangent
 * length; the internal Add then joins them into one GraphicsPath. Draw strokes the segment through
 * _Draw and, for a double border, draws a lighter copy moved by Offset. Angle and DotOverLine
 * round coordinates before some comparisons.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 线条类(Line)
    /// </summary>
    public class LYLine
    {
        /// <summary>
        /// 获取和设置线条起始点 X 坐标
        /// </summary>
        public float X1 { get; set; }

        /// <summary>
        /// 获取和设置线条起始点 Y 坐标
        /// </summary>
        public float Y1 { get; set; }

        /// <summary>
        /// 获取和设置线条结束点 X 坐标
        /// </summary>
        public float X2 { get; set; }

        /// <summary>
        /// 获取和设置线条结束点 Y 坐标
        /// </summary>
        public float Y2 { get; set; }

        /// <summary>
        /// 获取和设置线条起始点
        /// </summary>
        public PointF P1 { get { return new PointF(X1, Y1); } }

        /// <summary>
        /// 获取和设置线条结束点
        /// </summary>
        public PointF P2 { get { return new PointF(X2, Y2); } }

        /// <summary>
        /// 获取线条长度
        /// </summary>
        public float Length
        {
            get
            {
                // Euclidean distance; for example (0,0)-(10,0) gives 10.
                return (float)Math.Sqrt(Math.Pow(X2 - X1, 2) + Math.Pow(Y2 - Y1, 2));
            }
        }

        /// <summary>
        /// 获取线条角度（弧度）
        /// </summary>
        public float Angle
        {
            get
            {
                //线段的斜率
                //将 Y1、X1、Y2、X2 四舍五入的原因：C#当中保存单精度、双精度都会有一些精度误差
                float lineK = (float)Math.Atan((Math.Round(Y2) - Math.Round(Y1)) / (Math.Round(X2) - Math.Round(X1)));
                
                // Atan only covers (-pi/2, pi/2), so the two additions of pi move the result into
                // [0, 2pi), measured from +X toward +Y. Examples: (0,0)->(10,10) gives pi/4;
                // (0,0)->(10,-10) gives -pi/4+pi+pi = 7pi/4; (0,0)->(-10,0) gives pi. A vertical
                // segment divides by zero in double, giving ±infinity, so (0,0)->(0,-10) ends at
                // 3pi/2. A zero-length segment gives NaN.
                if (lineK < 0 || Math.Round(X1) > Math.Round(X2))
                {
                    lineK = (float)(Math.PI + lineK);
                }
                
                //对垂直线进行处理,笛卡尔坐标与屏幕坐标z相反
                if (Math.Round(Y2) < Math.Round(Y1) && Math.Round(X1) <= Math.Round(X2))
                {
                    lineK = (float)(Math.PI + lineK);
                }
                
                return lineK;
            }
        }

        #region LYLine( 构造函数 )

        /// <summary>
        /// 构造函数
        /// </summary>
        public LYLine()
        {
            X1 = X2 = Y1 = Y2 = 0f;
        }

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="p1">线条起始点</param>
        /// <param name="p2">线条结束点</param>
        public LYLine(PointF p1, PointF p2)
        {
            X1 = p1.X;
            Y1 = p1.Y;
            X2 = p2.X;
            Y2 = p2.Y;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="p">线条起始点</param>
        /// <param name="length">线条长度</param>
        /// <param name="angle">线条角度</param>
        public LYLine(PointF p, float length, float angle)
        {
            // Cos and Sin of the converted angle place the end point length away from p. With Y
            // growing downward on screen, a positive sine moves the end point down.
            double radian = LYConvert.ToRadian(angle); //转换弧度
            X1 = p.X;
            Y1 = p.Y;

            //根据弧度制规则得出线条其它两个坐标。
            X2 = X1 + (float)(length * Math.Cos(radian));
            Y2 = Y1 + (float)(length * Math.Sin(radian));
        }

        #endregion

        /// <summary>
        /// 绘制线条
        /// </summary>
        /// <param name="g">绘制线条的容器</param>
        /// <param name="line">线条</param>
        /// <param name="style">样式</param>
        private void _Draw(LYGraphics g, LYLine line, LYLineStyle style)
        {
            // Draw calls this only after checking Length > 0, so CreatePath does not return null
            // here.
            using (SolidBrush br = new SolidBrush(style.Color))
            {
                using (Pen pen = new Pen(br, style.Size))
                {
                    pen.DashStyle = style.DashStyle;

                    GraphicsPath path = line.CreatePath();
                    g.Graphics.DrawPath(pen, path);
                }
            }
        }

        /// <summary>
        /// Builds a rounded joint between this segment and a segment from P2 to p. Returns 0 and
        /// leaves the ref outputs untouched when the line has no length or p lies on its extension.
        /// Otherwise it fills resultLine1 and resultLine2 with the two segments shortened by the
        /// tangent length, arcRect with the square around the arc's centre, ra with the start angle
        /// and a with the sweep, and returns -1 or 1 to show which branch was taken.
        /// </summary>
        internal int GetAddDatas(PointF p, float radius, ref LYLine resultLine1, ref LYLine resultLine2,
                                      ref RectangleF arcRect, ref float ra, ref float a)
        {
            if (Length <= 0) return 0;

            int place = DotOverLine(p);

            // 0 means p lies on the infinite line through the segment, where there is no corner to
            // round.
            if (place == 0) return 0;
            LYLine line1, line2;

            // Picks which segment comes first, so that line1 turns into line2 anticlockwise on screen
            // (towards smaller angles), the turn that the centre and start angle below assume.
            bool anticlockwise = (X2 - X1) * (p.Y - Y2) < (Y2 - Y1) * (p.X - X2);
            if (anticlockwise)
            {
                line1 = this;
                line2 = new LYLine(P2, p);
            }
            else
            {
                line1 = new LYLine(p, P2);
                line2 = new LYLine(P2, P1);
            }

            //求line1与line2之间的角
            float rl1 = line1.Angle;
            float rl2 = line2.Angle;

            // a is the turn between the two directions, folded into [0, pi]: a negative difference
            // gains pi and one above pi loses pi. For example, rl1 = 0 and rl2 = pi/2 give pi/2.
            a = rl2 - rl1;

            if (a < 0) a = (float)(Math.PI + a);
            if (a > Math.PI) a = (float)(a - Math.PI);

            // The arc centre is placed l away from the corner P2, with llhpi measured from the +Y
            // axis, since Sin drives X and Cos drives Y below.
            float llhpi = a / 2 - (float)(rl2 - Math.PI / 2);
            // With a = pi/2 and radius 10, z = 10 and l ≈ 14.14.
            float z = (float)(radius / Math.Tan(a / 2));                //取线段的长度
            float l = (float)(radius / Math.Sin(a / 2));                //重心点到端点的距离
            float x = X2 + (float)(l * Math.Sin(llhpi));
            float y = Y2 + (float)(l * Math.Cos(llhpi));

            // The square of side 2*radius centred on the computed point, as GraphicsPath.AddArc
            // expects.
            arcRect = new RectangleF(x - radius, y - radius, 2 * radius, 2 * radius);

            // ra = 3pi/2 + line1.Angle, reduced once by pi when above pi; for example, line1.Angle
            // 0 gives 3pi/2, then pi/2.
            ra = (float)(Math.PI * 2 - (Math.PI / 2 - line1.Angle));

            if (ra > Math.PI) ra -= (float)(Math.PI);

            // mtl keeps line1's start and ends z before the corner along line1's direction; htl
            // runs from line2's end to z past the corner along line2's direction.
            LYLine mtl = new LYLine(
                  new PointF(line1.P1.X, line1.P1.Y),
                  new PointF(line1.P2.X - (float)(z * Math.Cos(line1.Angle)), line1.P2.Y - (float)(z * Math.Sin(line1.Angle))));

            LYLine htl = new LYLine(
                  new PointF(line2.P2.X, line2.P2.Y),
                  new PointF(line1.P2.X + (float)(z * Math.Cos(line2.Angle)), line1.P2.Y + (float)(z * Math.Sin(line2.Angle))));

            int result = 0;

            if (anticlockwise)
            {
                resultLine1 = htl;
                resultLine2 = mtl;
                result = -1;
            }
            else
            {
                resultLine1 = mtl;
                resultLine2 = htl;
                result = 1;
            }
            ra = LYConvert.ToAngle(ra);
            // The sweep is converted from a - pi, which lies in [-pi, 0].
            a = LYConvert.ToAngle((float)(a - Math.PI));

            return result;
        }

        /// <summary>
        /// Builds one path from separate figures: line1, then the arc (only when radius &gt; 0),
        /// then line2. StartFigure stops GDI+ from joining the pieces with connecting segments.
        /// </summary>
        internal GraphicsPath Add(LYLine line1, LYLine line2, float radius, RectangleF rect, float ra, float a)
        {
            GraphicsPath path = new GraphicsPath();

            path.AddLine(line1.P1, line1.P2);
            path.StartFigure();

            if (radius > 0)
            {
                path.AddArc(rect, ra, a);
                path.StartFigure();
            }

            path.AddLine(line2.P1, line2.P2);

            return path;
        }

        /// <summary>
        /// 线条偏离
        /// </summary>
        /// <param name="offset">偏离量</param>
        public void Offset(int offset)
        {
            X1 += offset * (int)Math.Sin(Angle);
            Y1 += offset * (int)Math.Cos(Angle);
            X2 += offset * (int)Math.Sin(Angle);
            Y2 += offset * (int)Math.Cos(Angle);
        }

        /// <summary>
        /// 判断点与线条的位置关系
        /// </summary>
        /// <param name="p">判断点</param>
        /// <returns>点与线条的位置</returns>
        public int DotOverLine(PointF p)
        {
            //线条与Y轴平行
            if (Math.Round(X1) == Math.Round(X2))
            {
                // The vertical test uses rounded X values, but p is compared with X1 exactly; the
                // result is 1 when p is left of the line.
                if (X1 == p.X)
                {
                    return 0;       //重合
                }
                else
                {
                    return (X1 > p.X ? 1 : -1);
                }
            }

            // Otherwise the line y = kx + b is evaluated at p.X. The result is 1 when p is above
            // it on screen (smaller Y), -1 when below, and 0 only on exact float equality. For
            // example, line (0,0)-(10,10) and p (5,2) give y0 = 5 > 2, so 1.
            float k = (Y2 - Y1) / (X2 - X1);
            float b = Y1 - (k * X1);

            float y0 = k * p.X + b;

            if (y0 == p.Y)
            {
                return 0;       //重合
            }
            else
            {
                return (y0 > p.Y ? 1 : -1);
            }
        }

        /// <summary>
        /// 创建图形路径
        /// </summary>
        /// <returns></returns>
        public GraphicsPath CreatePath()
        {
            // Null for a zero-length segment, so callers check Length first, as Draw does.
            if (Length <= 0) return null;

            GraphicsPath path = new GraphicsPath();
            path.AddLine(P1, P2);

            return path;
        }

        /// <summary>
        /// 合并其它形状
        /// </summary>
        /// <param name="p">当前线条的一个端点</param>
        /// <param name="radius">接处的圆角</param>
        /// <returns>新的线条</returns>
        public GraphicsPath Add(PointF p, float radius)
        {
            LYLine line1 = new LYLine(), line2 = new LYLine();

            RectangleF arcRect = new RectangleF();
            float ra = 0, a = 0;

            GetAddDatas(p, radius, ref line1, ref line2, ref arcRect, ref ra, ref a);

            // When GetAddDatas returns 0 both lines keep their default zero length, so a collinear
            // p or a zero-length segment yields null.
            if (line1.Length <= 0 || line2.Length <= 0) return null;

            return Add(line1, line2, radius, arcRect, ra, a);
        }

        /// <summary>
        /// 绘制形状
        /// </summary>
        /// <param name="g">在什么容器上绘制</param>
        /// <param name="style">绘制的样式</param>
        public void Draw(LYGraphics g, LYLineStyle style)
        {
            // Nothing is drawn for a zero-length line or a border style of None.
            if (style.BorderLineStyle == LYBorderLineStyle.None || Length <= 0) return;

            // Draws a fresh copy so the Offset below cannot move this line.
            LYLine line = new LYLine(P1, P2);
            this._Draw(g, line, style);

            if (style.BorderLineStyle == LYBorderLineStyle.Double)
            {
                // The lighter colour is written into the caller's style object and stays there
                // after Draw returns.
                style.Color = LYColor.GetBorderLighterColor(style.Color);

                // Moves only the copy; this line keeps its coordinates.
                line.Offset(1);
                this._Draw(g, line, style);
            }
        }
    }
}
