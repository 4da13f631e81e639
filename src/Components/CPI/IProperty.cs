using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Property.
    /// </summary>
    public interface IProperty
    {
        /// <summary>DataType.</summary>
        string DataType { get; }
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
        /// <summary>Name.</summary>
        string Name { get; }
        /// <summary>ObjID.</summary>
        string ObjID { get; set; }
        /// <summary>Unit.</summary>
        string Unit { get; }
        /// <summary>Value.</summary>
        object Value { get; }
        /// <summary>Properties.</summary>
        CpiPropertyProperties Properties { set; }
    }
}
