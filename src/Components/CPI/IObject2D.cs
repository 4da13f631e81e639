namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Object2D.
    /// </summary>
    public interface IObject2D : IObjectBase
    {
    }
}
