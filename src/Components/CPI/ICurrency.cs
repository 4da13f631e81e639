namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Currency.
    /// </summary>
    public interface ICurrency
    {
    }
}
