namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a VisualisationType.
    /// </summary>
    public interface IVisualisationType
    {
    }
}
