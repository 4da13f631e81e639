namespace QuariNex.Components.Util.Optimization
{
    /// <summary>
    /// Marks an object whose parameters (e.g. box orientation angles) can be optimised through its fitness.
    /// </summary>
    public interface IOptimizable
    {
    }
}
