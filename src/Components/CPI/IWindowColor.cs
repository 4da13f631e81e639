namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a WindowColor.
    /// </summary>
    public interface IWindowColor
    {
    }
}
