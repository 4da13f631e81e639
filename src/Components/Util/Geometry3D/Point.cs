using System;
using QuariNex.Components.Util;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Mutable 3D point. Equality (==, Equals, GetHashCode) is reference identity, so shared
    /// vertices can be used as keys; IsEqual compares coordinates within a tolerance.
    /// </summary>
    [Serializable]
    public class Point
    {
        private readonly double[] _c = new double[3];

        /// <summary>Creates the point (0, 0, 0).</summary>
        public Point()
        {
        }

        /// <summary>Creates a copy of the coordinates of p.</summary>
        public Point(Point p)
        {
            CopyFrom(p);
        }

        /// <summary>Creates a point from its coordinates.</summary>
        public Point(double x, double y, double z)
        {
            _c[0] = x;
            _c[1] = y;
            _c[2] = z;
        }

        /// <summary>X coordinate.</summary>
        public double X
        {
            get { return _c[0]; }
            set { _c[0] = value; }
        }

        /// <summary>Y coordinate.</summary>
        public double Y
        {
            get { return _c[1]; }
            set { _c[1] = value; }
        }

        /// <summary>Z coordinate.</summary>
        public double Z
        {
            get { return _c[2]; }
            set { _c[2] = value; }
        }

        /// <summary>Coordinate 0..2 (X, Y, Z).</summary>
        public double this[int i]
        {
            get { return _c[i]; }
            set { _c[i] = value; }
        }

        /// <summary>Copies the coordinates of p into this point.</summary>
        public void CopyFrom(Point p)
        {
            _c[0] = p._c[0];
            _c[1] = p._c[1];
            _c[2] = p._c[2];
        }

        /// <summary>Euclidean distance to p.</summary>
        public double Distance(Point p)
        {
            return Common.Distance(_c[0], _c[1], _c[2], p._c[0], p._c[1], p._c[2]);
        }

        /// <summary>True if every coordinate differs from p's by at most Eps.Point.</summary>
        public bool IsEqual(Point p)
        {
            return IsEqual(p, Eps.Point);
        }

        /// <summary>True if every coordinate differs from p's by at most eps.</summary>
        public bool IsEqual(Point p, double eps)
        {
            return Math.Abs(_c[0] - p._c[0]) <= eps && Math.Abs(_c[1] - p._c[1]) <= eps && Math.Abs(_c[2] - p._c[2]) <= eps;
        }

        /// <summary>
        /// Rotates about the axis through the origin by angle (radians, right-hand rule). A direction
        /// (isDirection) keeps its exact length, so edge vectors keep their size.
        /// </summary>
        public void Rotate(double angle, Vector3 axis, bool isDirection)
        {
            Vector3 k = new Vector3(axis).Normalize();
            if (k.IsNullVector())
            {
                return;
            }
            double length = isDirection ? ToVector3().Quantity : 0;
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            double kx = k.X, ky = k.Y, kz = k.Z;
            double x = _c[0], y = _c[1], z = _c[2];
            double dot = kx * x + ky * y + kz * z;
            // Rodrigues: v cos + (k x v) sin + k (k . v)(1 - cos)
            _c[0] = x * c + (ky * z - kz * y) * s + kx * dot * (1 - c);
            _c[1] = y * c + (kz * x - kx * z) * s + ky * dot * (1 - c);
            _c[2] = z * c + (kx * y - ky * x) * s + kz * dot * (1 - c);
            double q = ToVector3().Quantity;
            if (isDirection && q > 0)
            {
                _c[0] *= length / q;
                _c[1] *= length / q;
                _c[2] *= length / q;
            }
        }

        /// <summary>The coordinates as a new vector.</summary>
        public Vector3 ToVector3()
        {
            return new Vector3(_c[0], _c[1], _c[2]);
        }

        /// <summary>Moves this point by v.</summary>
        public void Translate(Vector3 v)
        {
            _c[0] += v.X;
            _c[1] += v.Y;
            _c[2] += v.Z;
        }

        /// <summary>New point with the coordinate sums.</summary>
        public static Point operator +(Point a, Point b)
        {
            return new Point(a._c[0] + b._c[0], a._c[1] + b._c[1], a._c[2] + b._c[2]);
        }
    }
}
