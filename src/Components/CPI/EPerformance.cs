namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EPerformance values.
    /// </summary>
    public enum EPerformance
    {
        Changable
    }
}
