using System;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a DateTimeGroup.
    /// </summary>
    public interface IDateTimeGroup
    {
        /// <summary>Date.</summary>
        DateTime? Date { get; }
        /// <summary>Time.</summary>
        DateTime? Time { get; }
    }
}
