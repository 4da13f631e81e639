using System;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a MsgInfo.
    /// </summary>
    public interface IMsgInfo
    {
        /// <summary>IsValid.</summary>
        bool IsValid(ValidationContext context);
        /// <summary>Module.</summary>
        string Module { get; }
        /// <summary>Type.</summary>
        EMsgInfoType Type { get; }
    }
}
