namespace QuariNex.Components.CPI
{
    /// <summary>
    /// ERoundMode values.
    /// </summary>
    public enum ERoundMode
    {
        NEAREST,
        CEILING,
        FLOOR,
        Commercial
    }
}
