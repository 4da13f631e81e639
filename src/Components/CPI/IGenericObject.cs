namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a GenericObject.
    /// </summary>
    public interface IGenericObject : IObjectBase
    {
    }
}
