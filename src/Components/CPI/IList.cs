namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a List.
    /// </summary>
    public interface IList
    {
    }
}
