namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Triangle2D.
    /// </summary>
    public interface ITriangle2D
    {
    }
}
