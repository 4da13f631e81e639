using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ClashReport.
    /// </summary>
    public interface IClashReport
    {
        /// <summary>ClashRuns.</summary>
        IEnumerable<IClashRun> ClashRuns { get; }
    }
}
