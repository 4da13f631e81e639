using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Positional.
    /// </summary>
    public interface IPositional
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
