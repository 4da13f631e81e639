namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Directional.
    /// </summary>
    public interface IDirectional
    {
    }
}
