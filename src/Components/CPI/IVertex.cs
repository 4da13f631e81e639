namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Vertex.
    /// </summary>
    public interface IVertex : IVector3D
    {
    }
}
