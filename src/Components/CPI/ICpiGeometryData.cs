namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiGeometryData.
    /// </summary>
    public interface ICpiGeometryData
    {
    }
}
