using System;

namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// 2D triangle of three points (the point objects are kept, not copied).
    /// </summary>
    public class Triangle
    {
        private readonly Point[] _points;

        /// <summary>Creates the triangle a, b, c.</summary>
        public Triangle(Point a, Point b, Point c)
        {
            _points = new Point[] { a, b, c };
        }

        /// <summary>Corner i (0, 1 or 2).</summary>
        public Point GetPoint(int i)
        {
            if (i < 0 || i > 2)
            {
                throw new ArgumentOutOfRangeException("i", i, "A triangle has the points 0 to 2.");
            }
            return _points[i];
        }
    }
}
