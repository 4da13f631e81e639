namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EVisualisationType values.
    /// </summary>
    public enum EVisualisationType
    {
        NONE
    }
}
