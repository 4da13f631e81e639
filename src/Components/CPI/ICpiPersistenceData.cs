namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiPersistenceData.
    /// </summary>
    public interface ICpiPersistenceData
    {
    }
}
