namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Line.
    /// </summary>
    public interface ILine
    {
    }
}
