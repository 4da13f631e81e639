using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Color.
    /// </summary>
    public interface IColor
    {
        /// <summary>A.</summary>
        float A { get; }
        /// <summary>B.</summary>
        byte B { get; }
        /// <summary>G.</summary>
        byte G { get; }
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
        /// <summary>R.</summary>
        byte R { get; }
    }
}
