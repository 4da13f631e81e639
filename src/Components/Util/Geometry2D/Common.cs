using System;

namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// 2D geometry helpers.
    /// </summary>
    public static class Common
    {
        /// <summary>Distance between (x1, y1) and (x2, y2).</summary>
        public static double Distance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Signed area of the triangle a, b, c: positive if c lies left of a->b (counter-clockwise),
        /// negative if right, zero if the points are collinear.
        /// </summary>
        public static double Area(Point a, Point b, Point c)
        {
            return 0.5 * ((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y));
        }

        /// <summary>
        /// True if the segments a and b cross properly, i.e. in one point inside both; touching
        /// at an end point and collinear overlap do not count.
        /// </summary>
        public static bool Intersection(Line a, Line b)
        {
            double d1 = Area(a.PointA, a.PointB, b.PointA);
            double d2 = Area(a.PointA, a.PointB, b.PointB);
            double d3 = Area(b.PointA, b.PointB, a.PointA);
            double d4 = Area(b.PointA, b.PointB, a.PointB);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }
    }
}
