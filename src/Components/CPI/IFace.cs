using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Face.
    /// </summary>
    public interface IFace
    {
        /// <summary>Add.</summary>
        void Add(ITriangle t);
        /// <summary>Polygons.</summary>
        IEnumerable<IPolygon> Polygons { get; }
        /// <summary>Add.</summary>
        void Add(IPolygon p);
        /// <summary>Triangles.</summary>
        IEnumerable<ITriangle> Triangles { get; }
    }
}
