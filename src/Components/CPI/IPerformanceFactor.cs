namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a PerformanceFactor.
    /// </summary>
    public interface IPerformanceFactor
    {
    }
}
