namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a QtoInstance.
    /// </summary>
    public interface IQtoInstance
    {
    }
}
