namespace QuariNex.Components.CPI
{
    /// <summary>
    /// ERenderMode values.
    /// </summary>
    public enum ERenderMode
    {
        Realistic
    }
}
