using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Ordered list of (shared) 3D points. A closed ring repeats its first point at the end.
    /// </summary>
    [Serializable]
    public class Polygon : IPolygon
    {
        private readonly List<Point> _points = new List<Point>();

        /// <summary>The points in order.</summary>
        public IEnumerable<Point> Points
        {
            get { return _points; }
        }

        /// <summary>Number of points, a closing repetition included.</summary>
        public int PointsCount
        {
            get { return _points.Count; }
        }

        /// <summary>Appends p.</summary>
        public void Append(Point p)
        {
            _points.Add(p);
        }

        /// <summary>Point at index i.</summary>
        public Point GetPoint(int i)
        {
            return _points[i];
        }

        /// <summary>Replaces the point at index i.</summary>
        public void SetPoint(int i, Point p)
        {
            _points[i] = p;
        }

        /// <summary>Removes the point at index i.</summary>
        public void RemovePointAt(int i)
        {
            _points.RemoveAt(i);
        }

        /// <summary>Exchanges the points at i and j.</summary>
        public void SwapPoints(int i, int j)
        {
            Point t = _points[i];
            _points[i] = _points[j];
            _points[j] = t;
        }

        /// <summary>Reverses the order of the points (and so the normal).</summary>
        public virtual void ReversePoints()
        {
            _points.Reverse();
        }

        /// <summary>Removes all points.</summary>
        public virtual void Clear()
        {
            _points.Clear();
        }

        /// <summary>True if there are more than two points and the last one equals the first (same instance or within Eps.Point).</summary>
        public bool IsClosed()
        {
            int n = _points.Count;
            return n > 2 && (_points[0] == _points[n - 1] || _points[0].IsEqual(_points[n - 1], Eps.Point));
        }

        /// <summary>True if every point lies within eps of the mean plane (always true for collinear or fewer than 3 points).</summary>
        public bool IsPlanar(double eps)
        {
            Vector3 n = CalcNormal();
            if (n.IsNullVector())
            {
                return true;
            }
            int m = RingCount();
            Vector3 c = new Vector3();
            for (int i = 0; i < m; i++)
            {
                c.MoveBy(_points[i].ToVector3());
            }
            double d = n.DotProduct(c) / m;
            for (int i = 0; i < m; i++)
            {
                if (Math.Abs(n.DotProduct(_points[i].ToVector3()) - d) > eps)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>New unit normal by right-hand winding (Newell), null vector if degenerate.</summary>
        public Vector3 CalcNormal()
        {
            return AreaVector().Normalize();
        }

        /// <summary>Area enclosed by the (planar) ring.</summary>
        public double CalcArea()
        {
            return AreaVector().Quantity / 2;
        }

        /// <summary>
        /// Rotation (rows u, v, n) that maps the polygon into a plane z = const: u along the first
        /// edge, n the normal; identity for a degenerate polygon.
        /// </summary>
        public AMatrix CalculateMatrix()
        {
            Matrix m = new Matrix(3);
            Vector3 u;
            Vector3 n;
            if (!GetPlaneAxes(out u, out n))
            {
                m.LoadIdentity();
                return m;
            }
            Vector3 v = Cross(n, u);
            for (int c = 0; c < 3; c++)
            {
                m[0, c] = u[c];
                m[1, c] = v[c];
                m[2, c] = n[c];
            }
            return m;
        }

        /// <summary>Classifies p as Inside, OnBoundary (within eps of an edge) or Outside (also when farther than eps from the plane).</summary>
        public EShapeClassification IsInside(Vector3 p, double eps)
        {
            int m = RingCount();
            for (int i = 0; i < m; i++)
            {
                if (SegmentDistance(p, _points[i].ToVector3(), _points[(i + 1) % m].ToVector3()) <= eps)
                {
                    return EShapeClassification.OnBoundary;
                }
            }
            Vector3 u;
            Vector3 n;
            if (!GetPlaneAxes(out u, out n))
            {
                return EShapeClassification.Outside;
            }
            Vector3 o = _points[0].ToVector3();
            Vector3 q = p - o;
            if (Math.Abs(n.DotProduct(q)) > eps)
            {
                return EShapeClassification.Outside;
            }
            Vector3 v = Cross(n, u);
            double px = u.DotProduct(q);
            double py = v.DotProduct(q);
            bool inside = false;
            for (int i = 0, j = m - 1; i < m; j = i++)
            {
                Vector3 a = _points[i].ToVector3() - o;
                Vector3 b = _points[j].ToVector3() - o;
                double ax = u.DotProduct(a), ay = v.DotProduct(a);
                double bx = u.DotProduct(b), by = v.DotProduct(b);
                if ((ay > py) != (by > py) && px < (bx - ax) * (py - ay) / (by - ay) + ax)
                {
                    inside = !inside;
                }
            }
            return inside ? EShapeClassification.Inside : EShapeClassification.Outside;
        }

        /// <summary>True if the planes of both polygons are parallel: the sine between the normals is at most eps.</summary>
        public bool IsParallel(Polygon p, double eps)
        {
            Vector3 n1 = CalcNormal();
            Vector3 n2 = p.CalcNormal();
            if (n1.IsNullVector() || n2.IsNullVector())
            {
                return false;
            }
            return Cross(n1, n2).Quantity <= eps;
        }

        /// <summary>True if every point of this polygon lies in or on p (within eps).</summary>
        public bool IsSubset(Polygon p, double eps)
        {
            if (_points.Count == 0)
            {
                return false;
            }
            foreach (Point pt in _points)
            {
                if (p.IsInside(pt.ToVector3(), eps) == EShapeClassification.Outside)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>1 if the edge p1 -> p2 is in the winding, -1 if p2 -> p1 is, else 0 (reference compare).</summary>
        public int ContainsEdgeWithDirection(Point p1, Point p2)
        {
            int n = _points.Count;
            for (int i = 0; i < n; i++)
            {
                Point a = _points[i];
                Point b = _points[(i + 1) % n];
                if (a == p1 && b == p2)
                {
                    return 1;
                }
                if (a == p2 && b == p1)
                {
                    return -1;
                }
            }
            return 0;
        }

        // number of distinct ring points (a closing repetition of the first point is left out)
        private int RingCount()
        {
            return IsClosed() ? _points.Count - 1 : _points.Count;
        }

        // sum of (p_i - p_0) x (p_i+1 - p_0): direction = normal, length = twice the area
        private Vector3 AreaVector()
        {
            Vector3 s = new Vector3();
            int m = RingCount();
            if (m < 3)
            {
                return s;
            }
            Vector3 o = _points[0].ToVector3();
            for (int i = 1; i < m - 1; i++)
            {
                s.MoveBy(Cross(_points[i].ToVector3() - o, _points[i + 1].ToVector3() - o));
            }
            return s;
        }

        // unit normal n and unit in-plane axis u along the first non-zero edge from point 0
        private bool GetPlaneAxes(out Vector3 u, out Vector3 n)
        {
            u = null;
            n = CalcNormal();
            if (n.IsNullVector())
            {
                return false;
            }
            Vector3 o = _points[0].ToVector3();
            for (int i = 1; i < _points.Count; i++)
            {
                Vector3 e = _points[i].ToVector3() - o;
                Vector3 t = (e - n.Multiply_(n.DotProduct(e))).Normalize();
                if (!t.IsNullVector())
                {
                    u = t;
                    return true;
                }
            }
            return false;
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static double SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            double len2 = ab.DotProduct(ab);
            double t = len2 > 0 ? Math.Max(0, Math.Min(1, (p - a).DotProduct(ab) / len2)) : 0;
            return (p - (a + ab.Multiply_(t))).Quantity;
        }
    }
}
