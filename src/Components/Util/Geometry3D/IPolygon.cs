using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Ordered point sequence with a winding (polygon or triangle).
    /// </summary>
    public interface IPolygon
    {
        /// <summary>Number of points.</summary>
        int PointsCount { get; }

        /// <summary>Point at index i.</summary>
        Point GetPoint(int i);

        /// <summary>Exchanges the points at i and j (reverses the winding when used symmetrically).</summary>
        void SwapPoints(int i, int j);

        /// <summary>Unit normal by right-hand winding (null vector if degenerate).</summary>
        Vector3 CalcNormal();

        /// <summary>1 if the edge p1 -> p2 occurs in this winding, -1 if p2 -> p1 occurs, else 0 (points compared by reference).</summary>
        int ContainsEdgeWithDirection(Point p1, Point p2);
    }
}
