using System;
using System.Collections.Generic;
using OpenApi.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using OpenApi.Collections;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 路径
    /// <remarks>    
    /// 一条路径(GraphicsPath)由直线和曲线（椭圆弧或其他简单曲线，背景色按设备而定）组成的系列线段构成的一个整体.    
    /// 对路径对象，我们不能单独进行操作,所有的针对路径的方法实际上都是针对路径对象的线段进行操作的.    
    /// </remarks>
    /// </summary>
    public static class LYPath
    {
        /// <summary>
        /// 获取 GraphicsPath 的矩形
        /// </summary>
        public static RectangleF ToRectangle(this GraphicsPath path)
        {
            // Left and Top start at Int32.MaxValue and Right and Bottom at Int32.MinValue, so the
            // first point always replaces them, at negative coordinates too.
            RECT rect = new RECT();

            rect.Top = rect.Left = Int32.MaxValue;
            rect.Bottom = rect.Right = Int32.MinValue;

            // An empty path leaves Left and Top at Int32.MaxValue and Right and Bottom at
            // Int32.MinValue, so the result is not a valid rectangle.
            foreach (PointF p in path.PathData.Points)
            {
                // Each coordinate is rounded to whole pixels, so the result has integer edges,
                // e.g. points (1.4, 2.6) and (10.5, 7.2) give Left 1, Top 3, Right 10, Bottom 7
                // (Math.Round rounds 10.5 to the even 10).
                if (rect.Left > p.X)
                    rect.Left = (int)Math.Round(p.X);
                if (rect.Top > p.Y)
                    rect.Top = (int)Math.Round(p.Y);

                if (rect.Right < p.X)
                    rect.Right = (int)Math.Round(p.X);
                if (rect.Bottom < p.Y)
                    rect.Bottom = (int)Math.Round(p.Y);
            }
            return rect.ToRectangle();
        }

        /// <summary>
        /// 绘制路径
        /// <remarks>路径是按照点的顺序顺次连接的</remarks>
        /// </summary>
        /// <param name="points">点集合</param>
        /// <param name="radius">圆弧半径</param>
        /// <param name="closeFigure">是否闭合图形</param>
        /// <returns></returns>
        public static GraphicsPath CreatePath(
            PointF[] points,
            float radius,
            bool closeFigure
        )
        {
            GraphicsPath path = new GraphicsPath();

            LYLine old, lineA = new LYLine();
            LYLine lineB = new LYLine(), lineC = new LYLine();
            RectangleF rect = new RectangleF();
            float angle = 0, sweepAngle = 0;

            // At least three points are required; points[0], points[1] and points[2] are read
            // before any length check, so a shorter array throws IndexOutOfRangeException.
            old = new LYLine(points[0], points[1]);
            // The sign of r picks the arc direction: when negative the arc runs from angle by
            // +sweepAngle, otherwise from angle + sweepAngle back by -sweepAngle, so it always
            // joins the two trimmed edges at the same end.
            var r = old.GetAddDatas(points[2], radius, ref lineC, ref lineA, ref rect, ref angle, ref sweepAngle);//沿线2.

            // An open figure starts with the first edge; a closed one leaves it out here and draws
            // it last, after the closing corner.
            if (!closeFigure)
                path.AddLine(lineA.P1, lineA.P2);

            if (radius > 0)
                path.AddArc(rect, r < 0 ? angle : angle + sweepAngle, r < 0 ? sweepAngle : -sweepAngle);

            // The next corner is measured from the far end of the edge just trimmed, so the line
            // is reversed before the following point is added.
            old = new LYLine(lineC.P2, lineC.P1);

            for (int i = 3; i < points.Length; i++)
            {
                // lineB is the edge between the previous corner and this one; lineA keeps the
                // first edge so the closing step can reach back to it.
                r = old.GetAddDatas(points[i], radius, ref lineC, ref lineB, ref rect, ref angle, ref sweepAngle);
                path.AddLine(lineB.P1, lineB.P2);//沿线1

                //角限制
                if (radius > 0)
                    path.AddArc(rect, r < 0 ? angle : angle + sweepAngle, r < 0 ? sweepAngle : -sweepAngle);

                old = new LYLine(lineC.P2, lineC.P1); //沿线

            }

            //是否首尾相连,弥补最后一条线
            if (closeFigure)
            {
                // Closing corner: the last edge is bent towards lineA.P2, which links the end of
                // the outline back to the first corner arc.
                r = old.GetAddDatas(lineA.P2, radius, ref lineC, ref lineB, ref rect, ref angle, ref sweepAngle);
                path.AddLine(lineB.P1, lineB.P2);//沿线1

                if (radius > 0)
                    path.AddArc(rect, r < 0 ? angle : angle + sweepAngle, r < 0 ? sweepAngle : -sweepAngle);

                path.AddLine(lineC.P1, lineC.P2);

                // CloseAllFigures joins the last point to the first, so any gap left by rounding
                // or by the trimmed edges is filled in.
                path.CloseAllFigures();
            }
            else
                path.AddLine(lineC.P2, lineC.P1); //添加最后一条线

            return path;
        }

        /// <summary>
        /// 绘制路径
        /// <remarks>路径是按照点的顺序顺次连接的</remarks>
        /// </summary>
        /// <param name="points">点集合</param>   
        /// <param name="closeFigure">是否闭合图形</param>
        /// <returns></returns>
        public static GraphicsPath CreatePath(
            PointF[] points,
            bool closeFigure
        )
        {
            // A radius of zero skips every AddArc call, so corners come out sharp.
            return LYPath.CreatePath(points, 0.0f, closeFigure);
        }

        /// <summary>
        /// 绘制路径
        /// <remarks>路径是按照点的顺序顺次连接的</remarks>
        /// </summary>
        /// <param name="points">点集合</param>   
        /// <returns></returns>
        public static GraphicsPath CreatePath(
            PointF[] points
        )
        {
            return LYPath.CreatePath(points, 0.0f, true);
        }

        /// <summary>
        /// 绘制路径
        /// <remarks>路径是按照点的顺序顺次连接的</remarks>
        /// </summary>
        /// <param name="points">点集合</param>     
        /// <param name="radius">圆弧半径</param>
        /// <returns></returns>
        public static GraphicsPath CreatePath(
            PointF[] points,
            float radius
        )
        {
            return LYPath.CreatePath(points, radius, true);
        }

        /// <summary>
        /// 创建矩形路径
        /// </summary>
        /// <param name="rect">矩形区域</param>
        /// <param name="radius">拐角半径</param>
        /// <param name="mask">遮罩位.mask >> 3 表示是否开放路径, mask & 7 为起始点</param>
        /// <returns></returns>
        public static GraphicsPath CreateRectanglePath(
            RectangleF rect,
            float radius,
            int mask
        )
        {
            PointF[] pts = new PointF[4];

            //左上  (+X + Y)
            pts[0] = new PointF(rect.Left, rect.Top);
            //右上 (-X + Y)
            pts[1] = new PointF(rect.Right, rect.Top);
            //右下 (-Y -X)
            pts[2] = new PointF(rect.Right, rect.Bottom);
            //左下 (+X -Y)
            pts[3] = new PointF(rect.Left, rect.Bottom);

            // Bit 3 and above of mask give openMask; the low three bits give the corner to start
            // from (0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left), e.g. mask 10 means
            // openMask 1 with the start at corner 2.
            int openMask = mask >> 3;
            int startPoint = mask & 7;

            //形成环
            List<PointF> points = new List<PointF>();

            int start = 0;

            for (int j = 0; j < 4; j++)
            {
                // Wraps the index so the four corners are visited in clockwise order from
                // startPoint, e.g. startPoint 2 gives 2, 3, 0, 1.
                start = startPoint + j;

                // Only one wrap is applied, so a startPoint from 4 to 7 leaves start at 4 or more
                // and indexes past the end of pts.
                if (start >= 4)
                    start -= 4;

                points.Add(pts[start]);
            }
            // Only the default mask 0 repeats the first corner and draws a closed figure; any
            // other mask draws an open run of four corners unless openMask is 1.
            if (mask == 0)
                points.Add(pts[0]);

            GraphicsPath path = CreatePath(points.ToArray(), radius, mask == 0);

            if (openMask == 1)
                path.CloseAllFigures();

            return path;
        }

        /// <summary>
        /// 创建矩形路径
        /// </summary>
        /// <param name="rect">矩形区域</param>
        /// <param name="radius">拐角半径</param>  
        public static GraphicsPath CreateRectanglePath(
            RectangleF rect,
            float radius
        )
        {
            return LYPath.CreateRectanglePath(rect, radius, 0);
        }

        /// <summary>
        /// 创建矩形路径
        /// </summary>
        /// <param name="rect">矩形区域</param>
        public static GraphicsPath CreateRectanglePath(
            RectangleF rect
        )
        {
            return LYPath.CreateRectanglePath(rect, 0.0f, 0);
        }

        /// <summary>
        /// 创建三角形
        /// <remarks>旋转角度是相对于水平线</remarks>
        /// </summary>
        /// <param name="cp">中心点 </param>
        /// <param name="radius">半径</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="cr">圆角半径</param>
        /// <returns></returns>
        public static GraphicsPath CreateTrianglePath(
            PointF cp,
            float radius,
            float angle,
            float cr
        )
        {
            PointF[] ps = new PointF[4];

            for (int i = 0; i < 3; i++)
            {
                // Set to a Point first; X and Y are overwritten straight after.
                ps[i] = new Point();

                // Vertices are 120° apart on a circle of the given radius, with 0° pointing
                // straight up; the (int) cast drops the two decimals Math.Round kept, so each
                // vertex offset is a whole number.
                ps[i].X = cp.X + (int)Math.Round(radius * Math.Sin(LYConvert.ToRadian(120 * i + angle)), 2);
                ps[i].Y = cp.Y - (int)Math.Round(radius * Math.Cos(LYConvert.ToRadian(120 * i + angle)), 2);
            }
            // The first vertex is repeated so CreatePath has four points and treats the triangle
            // as a closed loop of three edges.
            ps[3] = ps[0];

            return CreatePath(ps, cr, true);
        }

        /// <summary>
        /// 创建三角形
        /// <remarks>旋转角度是相对于水平线</remarks>
        /// </summary>
        /// <param name="cp">中心点</param>
        /// <param name="radius">半径</param>
        /// <param name="angle">旋转角度</param>
        /// <returns></returns>
        public static GraphicsPath CreateTrianglePath(
            PointF cp,
            float radius,
            float angle
        )
        {
            return LYPath.CreateTrianglePath(cp, radius, angle, 0.0f);
        }

        /// <summary>
        /// 创建三角形
        /// <remarks>旋转角度是相对于水平线</remarks>
        /// </summary>
        /// <param name="cp">中心点</param>
        /// <param name="radius">半径</param>
        /// <returns></returns>
        public static GraphicsPath CreateTrianglePath(
            PointF cp,
            float radius
        )
        {
            return LYPath.CreateTrianglePath(cp, radius, 0.0f, 0.0f);
        }

        /// <summary>
        /// 创建三角形
        /// <remarks>旋转角度是相对于水平线</remarks>
        /// </summary>
        /// <param name="rect">区域</param>
        /// <param name="angle">旋转角度</param>
        /// <returns></returns>
        public static GraphicsPath CreateTrianglePath(
            RectangleF rect,
            float angle
        )
        {
            PointF cp = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            // The triangle fits inside the smaller side of rect, e.g. a 100×60 rect gives radius
            // 30 around the centre (50, 30) offset by rect's position.
            float radius = Math.Min(rect.Width, rect.Height) / 2;

            return LYPath.CreateTrianglePath(cp, radius, angle, 0.0f);
        }

        /// <summary>
        /// 创建三角形
        /// <remarks>旋转角度是相对于水平线</remarks>
        /// </summary>
        /// <param name="rect">区域</param>
        /// <returns></returns>
        public static GraphicsPath CreateTrianglePath(
            RectangleF rect
        )
        {
            return LYPath.CreateTrianglePath(rect, 0.0f);
        }
    }
}
