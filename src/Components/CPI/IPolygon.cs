using System.Collections.Generic;
namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Polygon.
    /// </summary>
    public interface IPolygon
    {
        /// <summary>Length.</summary>
        int Length { get; }
        /// <summary>Vertex.</summary>
        IVertex Vertex(int index);
        /// <summary>AppendVertex.</summary>
        void AppendVertex(IVertex v);
        /// <summary>AddTriangle (tessellation).</summary>
        void AddTriangle(ITriangle t);
        /// <summary>Tessellation.</summary>
        IEnumerable<ITriangle> Tessellation { get; }
    }
}
