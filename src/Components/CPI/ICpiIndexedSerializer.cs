namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiIndexedSerializer.
    /// </summary>
    public interface ICpiIndexedSerializer
    {
    }
}
