namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Item.
    /// </summary>
    public interface IItem : ICpiObject
    {
    }
}
