namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a SmartSet.
    /// </summary>
    public interface ISmartSet
    {
    }
}
