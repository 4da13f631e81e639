namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EMsgInfoType values.
    /// </summary>
    public enum EMsgInfoType
    {
    }
}
