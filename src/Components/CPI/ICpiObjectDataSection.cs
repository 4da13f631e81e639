namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiObjectDataSection.
    /// </summary>
    public interface ICpiObjectDataSection
    {
    }
}
