namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Triangle.
    /// </summary>
    public interface ITriangle
    {
        /// <summary>Corner 0..2.</summary>
        IVertex this[int index] { get; set; }
    }
}
