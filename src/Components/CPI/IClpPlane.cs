using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ClpPlane.
    /// </summary>
    public interface IClpPlane
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
