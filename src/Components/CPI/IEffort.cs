using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Effort.
    /// </summary>
    public interface IEffort
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
