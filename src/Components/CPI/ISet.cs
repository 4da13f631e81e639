namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Set.
    /// </summary>
    public interface ISet : ICpiObject
    {
    }
}
