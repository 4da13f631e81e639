using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ObjPair.
    /// </summary>
    public interface IObjPair
    {
        /// <summary>IDLeft.</summary>
        string IDLeft { get; set; }
        /// <summary>IDRight.</summary>
        string IDRight { get; set; }
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
