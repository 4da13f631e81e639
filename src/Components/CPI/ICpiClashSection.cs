using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiClashSection.
    /// </summary>
    public interface ICpiClashSection : ICpiSection
    {
        /// <summary>Adds a clash report.</summary>
        void AddClashReport(IClashReport report);
        /// <summary>ClashReports.</summary>
        IEnumerable<IClashReport> ClashReports { get; }
        /// <summary>IsEmpty.</summary>
        bool IsEmpty();
    }
}
