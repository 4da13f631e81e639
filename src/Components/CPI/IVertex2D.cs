namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Vertex2D.
    /// </summary>
    public interface IVertex2D : IVector2D
    {
    }
}
