using System.Collections.Generic;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Util.Optimization
{
    /// <summary>
    /// Forward iterator over the points an octree held when the iterator was made (insertion order),
    /// so the octree may be changed while iterating.
    /// </summary>
    public class OctreeIterator
    {
        private readonly List<Point> _points;
        private int _index = -1;

        /// <summary>Creates an iterator placed before the first point of o.</summary>
        public OctreeIterator(Octree o)
        {
            _points = o.AsList();
        }

        /// <summary>The point reached by the last Next(), or null before the first and after the last.</summary>
        public Point CurrentPoint
        {
            get { return _index >= 0 && _index < _points.Count ? _points[_index] : null; }
        }

        /// <summary>Moves to the next point and returns it; null when there are no more.</summary>
        public Point Next()
        {
            if (_index < _points.Count)
            {
                _index++;
            }
            return CurrentPoint;
        }
    }
}
