using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiObject.
    /// </summary>
    public interface ICpiObject
    {
        /// <summary>ID.</summary>
        string ID { get; }
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
        /// <summary>Name.</summary>
        string Name { get; set; }
    }
}
