namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Category.
    /// </summary>
    public interface ICategory : ICpiObject
    {
    }
}
