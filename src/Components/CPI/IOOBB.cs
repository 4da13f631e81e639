namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a OOBB.
    /// </summary>
    public interface IOOBB
    {
        /// <summary>Axis1.</summary>
        IVector3D Axis1 { get; }
        /// <summary>Axis2.</summary>
        IVector3D Axis2 { get; }
        /// <summary>Axis3.</summary>
        IVector3D Axis3 { get; }
        /// <summary>Origin.</summary>
        IVertex Origin { get; }
    }
}
