namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Activity.
    /// </summary>
    public interface IActivity : ICpiObject
    {
    }
}
