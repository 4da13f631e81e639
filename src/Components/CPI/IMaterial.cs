namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Material.
    /// </summary>
    public interface IMaterial : ICpiObject
    {
    }
}
