namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Polygon2D.
    /// </summary>
    public interface IPolygon2D
    {
    }
}
