namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ObjectSet.
    /// </summary>
    public interface IObjectSet
    {
    }
}
