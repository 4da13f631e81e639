namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ItemData.
    /// </summary>
    public interface IItemData
    {
    }
}
