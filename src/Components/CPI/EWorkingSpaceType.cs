namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EWorkingSpaceType values.
    /// </summary>
    public enum EWorkingSpaceType
    {
        BBox,
        OutLine
    }
}
