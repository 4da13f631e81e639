namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EClashState values.
    /// </summary>
    public enum EClashState
    {
        None
    }
}
