using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Spot.
    /// </summary>
    public interface ISpot
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
