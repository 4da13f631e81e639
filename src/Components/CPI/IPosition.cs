namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Position.
    /// </summary>
    public interface IPosition : ICpiObject
    {
    }
}
