using System;

namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// 2D segment from PointA to PointB.
    /// </summary>
    public class Line
    {
        /// <summary>Creates a line without end points (set PointA and PointB).</summary>
        public Line()
        {
        }

        /// <summary>Creates the segment a-b; the given point objects are kept, not copied.</summary>
        public Line(Point a, Point b)
        {
            PointA = a;
            PointB = b;
        }

        /// <summary>Creates the segment (x1, y1)-(x2, y2) with new points.</summary>
        public Line(double x1, double y1, double x2, double y2)
        {
            PointA = new Point(x1, y1);
            PointB = new Point(x2, y2);
        }

        /// <summary>Start point.</summary>
        public Point PointA { get; set; }

        /// <summary>End point.</summary>
        public Point PointB { get; set; }

        /// <summary>End point by index: 0 = PointA, 1 = PointB.</summary>
        public Point Point(int i)
        {
            switch (i)
            {
                case 0: return PointA;
                case 1: return PointB;
                default: throw new ArgumentOutOfRangeException("i", i, "A line has the points 0 and 1.");
            }
        }

        /// <summary>True if the line joins exactly the point objects a and b, in either direction.</summary>
        public bool CheckPoints(Point a, Point b)
        {
            return (PointA == a && PointB == b) || (PointA == b && PointB == a);
        }
    }
}
