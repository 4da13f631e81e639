using System;
using QuariNex.Components.Util;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Triangle of three (shared) points with cached plane and bounding box. The caches are
    /// rebuilt on demand; after moving the points call ClearPlane / ClearBoundingBox.
    /// </summary>
    [Serializable]
    public class Triangle : IPolygon
    {
        private readonly Point[] _points = new Point[3];
        [NonSerialized]
        private Plane _plane;
        [NonSerialized]
        private BoundingBox _bb;

        /// <summary>Creates a triangle without points.</summary>
        public Triangle()
        {
        }

        /// <summary>The three corners (the live array).</summary>
        public Point[] Points
        {
            get { return _points; }
        }

        /// <summary>Always 3.</summary>
        public int PointsCount
        {
            get { return 3; }
        }

        /// <summary>Centroid of the corners.</summary>
        public Vector3 Center
        {
            get
            {
                return new Vector3((_points[0].X + _points[1].X + _points[2].X) / 3, (_points[0].Y + _points[1].Y + _points[2].Y) / 3, (_points[0].Z + _points[1].Z + _points[2].Z) / 3);
            }
        }

        /// <summary>Corner i (0..2).</summary>
        public Point GetPoint(int i)
        {
            return _points[i];
        }

        /// <summary>Corner i as T (null if it is no T).</summary>
        public T GetPoint<T>(int i) where T : Point
        {
            return _points[i] as T;
        }

        /// <summary>Sets corner i and drops the cached plane and box.</summary>
        public void SetPoint(int i, Point p)
        {
            _points[i] = p;
            ClearPlane();
            ClearBoundingBox();
        }

        /// <summary>Exchanges corners i and j (flips the normal for i != j).</summary>
        public void SwapPoints(int i, int j)
        {
            Point t = _points[i];
            _points[i] = _points[j];
            _points[j] = t;
            ClearPlane();
        }

        /// <summary>Area of the triangle.</summary>
        public double Area()
        {
            Vector3 u = _points[1].ToVector3() - _points[0].ToVector3();
            Vector3 v = _points[2].ToVector3() - _points[0].ToVector3();
            return 0.5 * new Vector3(u.Y * v.Z - u.Z * v.Y, u.Z * v.X - u.X * v.Z, u.X * v.Y - u.Y * v.X).Quantity;
        }

        /// <summary>New unit normal by right-hand winding (null vector if degenerate).</summary>
        public Vector3 CalcNormal()
        {
            return Plane.Normal(_points[0], _points[1], _points[2]);
        }

        /// <summary>Plane of the triangle (cached).</summary>
        public Plane GetPlane()
        {
            if (_plane == null)
            {
                _plane = new Plane(_points[0], _points[1], _points[2]);
            }
            return _plane;
        }

        /// <summary>Drops the cached plane.</summary>
        public void ClearPlane()
        {
            _plane = null;
        }

        /// <summary>Drops the cached bounding box.</summary>
        public void ClearBoundingBox()
        {
            _bb = null;
        }

        /// <summary>1 if the edge p1 -> p2 is in the winding, -1 if p2 -> p1 is, else 0 (reference compare).</summary>
        public int ContainsEdgeWithDirection(Point p1, Point p2)
        {
            for (int i = 0; i < 3; i++)
            {
                Point a = _points[i];
                Point b = _points[(i + 1) % 3];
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

        /// <summary>True if two corners are missing or coincide within Eps.Point.</summary>
        public bool HasDegeneratedEdges()
        {
            for (int i = 0; i < 3; i++)
            {
                Point a = _points[i];
                Point b = _points[(i + 1) % 3];
                if (a == null || b == null || a == b || a.IsEqual(b, Eps.Point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>True if t has the same three corners (same instance or equal within Eps.Point), in any order.</summary>
        public bool IsIdentical(Triangle t)
        {
            if (t == this)
            {
                return true;
            }
            BoundingBox a = GetBoundingBox();
            BoundingBox b = t.GetBoundingBox();
            double eps = Eps.Point;
            if (Math.Abs(a.minX - b.minX) > eps || Math.Abs(a.minY - b.minY) > eps || Math.Abs(a.minZ - b.minZ) > eps ||
                Math.Abs(a.maxX - b.maxX) > eps || Math.Abs(a.maxY - b.maxY) > eps || Math.Abs(a.maxZ - b.maxZ) > eps)
            {
                return false;
            }
            bool[] used = new bool[3];
            foreach (Point p in t._points)
            {
                int found = -1;
                for (int i = 0; i < 3 && found < 0; i++)
                {
                    if (!used[i] && (_points[i] == p || _points[i].IsEqual(p, eps)))
                    {
                        found = i;
                    }
                }
                if (found < 0)
                {
                    return false;
                }
                used[found] = true;
            }
            return true;
        }

        private BoundingBox GetBoundingBox()
        {
            if (_bb == null)
            {
                BoundingBox bb = new BoundingBox();
                foreach (Point p in _points)
                {
                    bb.Add(p);
                }
                _bb = bb;
            }
            return _bb;
        }
    }
}
