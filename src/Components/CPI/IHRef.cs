namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a HRef.
    /// </summary>
    public interface IHRef
    {
    }
}
