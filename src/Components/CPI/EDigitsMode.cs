namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EDigitsMode values.
    /// </summary>
    public enum EDigitsMode
    {
        DECIMAL,
        FRACTIONAL
    }
}
