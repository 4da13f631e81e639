namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a EpsValue.
    /// </summary>
    public interface IEpsValue
    {
    }
}
