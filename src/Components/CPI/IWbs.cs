namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Wbs.
    /// </summary>
    public interface IWbs
    {
    }
}
