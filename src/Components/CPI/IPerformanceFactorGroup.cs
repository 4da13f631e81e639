namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a PerformanceFactorGroup.
    /// </summary>
    public interface IPerformanceFactorGroup
    {
    }
}
