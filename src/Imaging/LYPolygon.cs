/*
 * Tests whether a point lies inside a polygon by building a GDI+ Region from a closed path of the
 * vertices and asking the region whether the point is visible.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 多边形
    /// </summary>
    public static class LYPolygon
    {
        /// <summary>
        /// 点是否在多边形内
        /// </summary>
        /// <param name="points">点集合</param>
        /// <param name="point">要检查的点</param>
        /// <returns></returns>
        public static bool IsInPolygon(Point[] points, Point point)
        {
            // Integer points convert implicitly to PointF, so this overload only delegates to the
            // float version.
            return LYPolygon.IsInPolygon(Array.ConvertAll(points, p => (PointF)p), point);
        }

        /// <summary>
        /// 点是否在多边形内
        /// </summary>
        /// <param name="points">点集合</param>
        /// <param name="point">要检查的点</param>
        /// <returns></returns>
        public static bool IsInPolygon(PointF[] points, PointF point)
        {
            var path = new GraphicsPath();
            var lRegion = new Region();

            path.Reset();
            path.AddPolygon(points);
            // A new Region covers the whole infinite plane, so MakeEmpty before Union limits it to
            // the polygon; the path's default alternate fill treats areas enclosed an even number
            // of times as outside.
            lRegion.MakeEmpty();
            lRegion.Union(path);
            return lRegion.IsVisible(point);
        }
    }
}
