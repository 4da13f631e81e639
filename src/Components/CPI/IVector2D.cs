namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Vector2D.
    /// </summary>
    public interface IVector2D
    {
        /// <summary>X.</summary>
        double X { get; set; }
        /// <summary>Y.</summary>
        double Y { get; set; }
    }
}
