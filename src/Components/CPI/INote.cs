using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Note.
    /// </summary>
    public interface INote
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
