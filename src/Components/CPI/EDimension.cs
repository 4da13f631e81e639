namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Dimension codes of time units (Unit.Dim); negative so that they never meet the counts of
    /// spatial dimensions (0 ordinary, 1 length, 2 area, 3 volume).
    /// </summary>
    public enum EDimension
    {
        DURATION = -2,
        TIME = -1
    }
}
