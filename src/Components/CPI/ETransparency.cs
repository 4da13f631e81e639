namespace QuariNex.Components.CPI
{
    /// <summary>
    /// ETransparency values.
    /// </summary>
    public enum ETransparency
    {
    }
}
