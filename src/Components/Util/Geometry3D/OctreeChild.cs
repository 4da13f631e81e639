using System;
using System.Collections.Generic;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Node of a point octree: a cube that holds up to a few points or eight child cubes. The root
    /// node (an octree) grows by doubling when a point falls outside it and snaps points within eps.
    /// </summary>
    [Serializable]
    public class OctreeChild
    {
        private const int Capacity = 16;
        private double _x, _y, _z, _half;
        private List<Point> _points = new List<Point>();
        private OctreeChild[] _children;
        // root only: tolerance, smallest half cube size, stored points in insertion order
        private readonly double _eps;
        private readonly double _minHalf;
        private readonly List<Point> _all;

        /// <summary>Creates an empty root: points within eps are one point; cells stop splitting at 10^-prec.</summary>
        private protected OctreeChild(double eps, int prec)
        {
            _eps = Math.Max(eps, 0);
            _minHalf = Math.Max(_eps, Math.Pow(10, -Math.Min(Math.Max(prec, 0), 15)));
            _all = new List<Point>();
        }

        private OctreeChild(double x, double y, double z, double half)
        {
            _x = x;
            _y = y;
            _z = z;
            _half = half;
        }

        /// <summary>Removes all points.</summary>
        public void Clear()
        {
            _points = new List<Point>();
            _children = null;
            _half = 0;
            if (_all != null)
            {
                _all.Clear();
            }
        }

        /// <summary>The snapping tolerance.</summary>
        private protected double Tolerance
        {
            get { return _eps; }
        }

        /// <summary>The stored points in insertion order (the live list, do not change it).</summary>
        private protected List<Point> Stored
        {
            get { return _all; }
        }

        /// <summary>The stored point nearest to (x, y, z) whose coordinates all differ by at most eps, or null.</summary>
        private protected Point FindPoint(double x, double y, double z)
        {
            Point best = null;
            double bestD = double.MaxValue;
            if (_all.Count > 0)
            {
                Search(x, y, z, _eps, ref best, ref bestD);
            }
            return best;
        }

        /// <summary>Returns the stored point within eps of p, else stores p and returns it.</summary>
        private protected Point InsertPoint(Point p)
        {
            if (p == null)
            {
                throw new ArgumentNullException("p");
            }
            if (!double.IsFinite(p.X) || !double.IsFinite(p.Y) || !double.IsFinite(p.Z))
            {
                throw new ArgumentException("The point has a coordinate that is not a finite number.", "p");
            }
            Point found = FindPoint(p.X, p.Y, p.Z);
            if (found != null)
            {
                return found;
            }
            if (_all.Count == 0)
            {
                _x = p.X;
                _y = p.Y;
                _z = p.Z;
                _half = _minHalf * 64;
            }
            while (Math.Abs(p.X - _x) > _half || Math.Abs(p.Y - _y) > _half || Math.Abs(p.Z - _z) > _half)
            {
                Grow(p);
            }
            OctreeChild n = this;
            while (n._children != null)
            {
                int i = n.Octant(p.X, p.Y, p.Z);
                n = n.Child(i);
            }
            n.AddToLeaf(p, _minHalf);
            _all.Add(p);
            return p;
        }

        // doubles the root cube towards p; the old content becomes one octant of the new cube
        private void Grow(Point p)
        {
            OctreeChild old = new OctreeChild(_x, _y, _z, _half);
            old._points = _points;
            old._children = _children;
            _x += p.X >= _x ? _half : -_half;
            _y += p.Y >= _y ? _half : -_half;
            _z += p.Z >= _z ? _half : -_half;
            _half *= 2;
            _points = new List<Point>();
            _children = new OctreeChild[8];
            _children[Octant(old._x, old._y, old._z)] = old;
        }

        private int Octant(double x, double y, double z)
        {
            return (x >= _x ? 1 : 0) | (y >= _y ? 2 : 0) | (z >= _z ? 4 : 0);
        }

        // the child cube of octant i, created when missing
        private OctreeChild Child(int i)
        {
            if (_children[i] == null)
            {
                double h = _half / 2;
                _children[i] = new OctreeChild(_x + ((i & 1) != 0 ? h : -h), _y + ((i & 2) != 0 ? h : -h), _z + ((i & 4) != 0 ? h : -h), h);
            }
            return _children[i];
        }

        private void AddToLeaf(Point p, double minHalf)
        {
            _points.Add(p);
            if (_points.Count <= Capacity || _half <= minHalf)
            {
                return;
            }
            List<Point> points = _points;
            _points = new List<Point>();
            _children = new OctreeChild[8];
            foreach (Point q in points)
            {
                Child(Octant(q.X, q.Y, q.Z)).AddToLeaf(q, minHalf);
            }
        }

        private void Search(double x, double y, double z, double eps, ref Point best, ref double bestD)
        {
            double r = _half + eps;
            if (Math.Abs(x - _x) > r || Math.Abs(y - _y) > r || Math.Abs(z - _z) > r)
            {
                return;
            }
            foreach (Point q in _points)
            {
                double dx = q.X - x, dy = q.Y - y, dz = q.Z - z;
                double d = dx * dx + dy * dy + dz * dz;
                if (d < bestD && Math.Abs(dx) <= eps && Math.Abs(dy) <= eps && Math.Abs(dz) <= eps)
                {
                    best = q;
                    bestD = d;
                }
            }
            if (_children != null)
            {
                foreach (OctreeChild c in _children)
                {
                    if (c != null)
                    {
                        c.Search(x, y, z, eps, ref best, ref bestD);
                    }
                }
            }
        }
    }
}
