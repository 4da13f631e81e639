namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a VisualisationOptions.
    /// </summary>
    public interface IVisualisationOptions
    {
    }
}
