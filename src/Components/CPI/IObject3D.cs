using System.Collections.Generic;
namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Object3D.
    /// </summary>
    public interface IObject3D : IObjectBase
    {
        /// <summary>Negative.</summary>
        bool Negative { get; }
        /// <summary>RefID.</summary>
        string RefID { get; }
        /// <summary>Unit.</summary>
        string Unit { get; }
        /// <summary>Adds a vertex; returns the stored vertex with the same coordinates.</summary>
        IVertex Add(IVertex v);
        /// <summary>Adds a triangle.</summary>
        void Add(ITriangle t);
        /// <summary>Adds a polygon.</summary>
        void Add(IPolygon p);
        /// <summary>Adds a face.</summary>
        void Add(IFace f);
        /// <summary>Adds a solid.</summary>
        void Add(ISolid s);
        /// <summary>Vertices.</summary>
        IEnumerable<IVertex> Vertices { get; }
        /// <summary>Triangles.</summary>
        IEnumerable<ITriangle> Triangles { get; }
        /// <summary>Polygons.</summary>
        IEnumerable<IPolygon> Polygons { get; }
        /// <summary>Faces.</summary>
        IEnumerable<IFace> Faces { get; }
        /// <summary>Solids.</summary>
        IEnumerable<ISolid> Solids { get; }
    }
}
