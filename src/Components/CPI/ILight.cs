using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Light.
    /// </summary>
    public interface ILight
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
