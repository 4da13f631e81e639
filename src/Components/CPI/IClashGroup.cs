namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ClashGroup.
    /// </summary>
    public interface IClashGroup : ICpiObject
    {
    }
}
