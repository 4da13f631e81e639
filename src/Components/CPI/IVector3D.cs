namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Vector3D.
    /// </summary>
    public interface IVector3D
    {
        /// <summary>X.</summary>
        double X { get; set; }
        /// <summary>Y.</summary>
        double Y { get; set; }
        /// <summary>Z.</summary>
        double Z { get; set; }
        /// <summary>Coordinate 0..2 (X, Y, Z).</summary>
        double this[int index] { get; set; }
    }
}
