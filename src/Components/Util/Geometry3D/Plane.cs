using System;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Plane N . x = D through three points; N is the unit normal by right-hand winding of a, b, c.
    /// </summary>
    [Serializable]
    public class Plane
    {
        private readonly Vector3 _n;
        private readonly double _d;

        /// <summary>Plane through a, b and c (null normal and D = 0 if they are collinear).</summary>
        public Plane(Point a, Point b, Point c)
        {
            _n = Normal(a, b, c);
            _d = _n.DotProduct(a.ToVector3());
        }

        /// <summary>Unit normal.</summary>
        public Vector3 N
        {
            get { return _n; }
        }

        /// <summary>Signed distance of the plane from the origin along N.</summary>
        public double D
        {
            get { return _d; }
        }

        /// <summary>Unit normal of (b - a) x (c - a); null vector for collinear points.</summary>
        internal static Vector3 Normal(Point a, Point b, Point c)
        {
            double ux = b.X - a.X, uy = b.Y - a.Y, uz = b.Z - a.Z;
            double vx = c.X - a.X, vy = c.Y - a.Y, vz = c.Z - a.Z;
            return new Vector3(uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx).Normalize();
        }
    }
}
