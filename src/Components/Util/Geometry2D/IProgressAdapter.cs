namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// Receiver of progress reports of a long 2D computation (e.g. a mesh generator).
    /// </summary>
    public interface IProgressAdapter
    {
    }
}
