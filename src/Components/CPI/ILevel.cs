namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Level.
    /// </summary>
    public interface ILevel : ICpiObject
    {
    }
}
