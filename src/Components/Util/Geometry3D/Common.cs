using System;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// 3D helper functions.
    /// </summary>
    public static class Common
    {
        /// <summary>Euclidean distance of (x1, y1, z1) and (x2, y2, z2).</summary>
        public static double Distance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double dz = z2 - z1;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>New point p + v.</summary>
        public static Point ShiftPoint(Point p, Vector3 v)
        {
            return new Point(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        /// <summary>New point m * p (p as column vector, upper-left 3 x 3 part of m).</summary>
        public static Point TransformPoint(Point p, AMatrix m)
        {
            Point r = new Point();
            for (int i = 0; i < 3; i++)
            {
                r[i] = m[i, 0] * p.X + m[i, 1] * p.Y + m[i, 2] * p.Z;
            }
            return r;
        }
    }
}
