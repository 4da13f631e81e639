namespace QuariNex.Components.CPI
{
    /// <summary>
    /// VisState values.
    /// </summary>
    public enum VisState
    {
    }
}
