namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Intersection.
    /// </summary>
    public interface IIntersection : IObjPair
    {
    }
}
