namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a BaseCurrency.
    /// </summary>
    public interface IBaseCurrency
    {
    }
}
