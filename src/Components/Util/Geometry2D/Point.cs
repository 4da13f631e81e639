namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// Mutable 2D point. Equality is reference identity, so points can serve as dictionary keys.
    /// </summary>
    public class Point
    {
        /// <summary>Creates the point (0, 0).</summary>
        public Point()
        {
        }

        /// <summary>Creates a point from its coordinates.</summary>
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>Creates a copy of the coordinates of p.</summary>
        public Point(Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        /// <summary>X coordinate.</summary>
        public double X { get; set; }

        /// <summary>Y coordinate.</summary>
        public double Y { get; set; }
    }
}
