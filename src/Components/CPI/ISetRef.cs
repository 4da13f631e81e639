using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a SetRef.
    /// </summary>
    public interface ISetRef
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
