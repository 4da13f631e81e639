using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Formula.
    /// </summary>
    public interface IFormula
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
