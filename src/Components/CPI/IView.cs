namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a View.
    /// </summary>
    public interface IView
    {
    }
}
