namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a BsType.
    /// </summary>
    public interface IBsType : ICpiObject
    {
    }
}
