using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Camera.
    /// </summary>
    public interface ICamera
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
