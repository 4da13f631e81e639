namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a GeometryObject.
    /// </summary>
    public interface IGeometryObject : ICpiObject
    {
    }
}
