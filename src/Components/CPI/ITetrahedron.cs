namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Tetrahedron.
    /// </summary>
    public interface ITetrahedron
    {
    }
}
