using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Pixmap.
    /// </summary>
    public interface IPixmap
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
