namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ObjectBase.
    /// </summary>
    public interface IObjectBase : IGeometryObject
    {
        /// <summary>Parent.</summary>
        IContainer Parent { get; set; }
    }
}
