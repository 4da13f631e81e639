using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Result.
    /// </summary>
    public interface IResult
    {
        /// <summary>DataType.</summary>
        string DataType { get; }
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
        /// <summary>Name.</summary>
        string Name { get; }
        /// <summary>ObjID.</summary>
        string ObjID { get; }
        /// <summary>Quality.</summary>
        int? Quality { get; }
        /// <summary>Value.</summary>
        double? Value { get; }
    }
}
