/*
 * Enumerates polyline kinds in declaration order, Point 0 through HullLine 6.
 */
namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EPolylineType values.
    /// </summary>
    public enum EPolylineType
    {
        Point,
        LineSegment,
        Line,
        Chain,
        Polygon,
        Closed,
        HullLine
    }
}
