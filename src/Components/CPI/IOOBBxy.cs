namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a OOBBxy.
    /// </summary>
    public interface IOOBBxy
    {
        /// <summary>Axis1.</summary>
        IVector2D Axis1 { get; }
        /// <summary>Axis2.</summary>
        IVector2D Axis2 { get; }
        /// <summary>Height.</summary>
        double Height { get; }
        /// <summary>Origin.</summary>
        IVertex Origin { get; }
    }
}
