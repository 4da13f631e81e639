using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a MsgSet.
    /// </summary>
    public interface IMsgSet
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
    }
}
