namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Triangle.
    /// </summary>
    public interface ITriangle
    {
        /// <summary>index].</summary>
        IVertex this[int index] { get; set; }
    }
}
