namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EDimension values.
    /// </summary>
    public enum EDimension
    {
        DURATION,
        TIME
    }
}
