using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a VisualisationState.
    /// </summary>
    public interface IVisualisationState
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
