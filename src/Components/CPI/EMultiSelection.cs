namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EMultiSelection values.
    /// </summary>
    public enum EMultiSelection
    {
        Single
    }
}
