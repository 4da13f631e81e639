using System;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Point index with snapping tolerance for points that carry data: points within eps are one
    /// entry, and lookups return the stored item.
    /// </summary>
    [Serializable]
    public class Octree<T> : OctreeChild where T : Point
    {
        /// <summary>Creates an empty octree with tolerance eps and cell precision prec (decimal digits).</summary>
        public Octree(double eps, int prec) : base(eps, prec)
        {
        }

        /// <summary>Returns the stored item within eps of p; otherwise stores p and returns it.</summary>
        public T Insert(T p)
        {
            return (T)InsertPoint(p);
        }

        /// <summary>The stored item within eps of p, or null.</summary>
        public T Find(Point p)
        {
            return (T)FindPoint(p.X, p.Y, p.Z);
        }
    }
}
