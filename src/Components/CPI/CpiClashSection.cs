using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Clash section: clash reports (with their runs, stacks and groups) plus the shared sections.
    /// </summary>
    public class CpiClashSection : CpiSection, ICpiClashSection
    {
        private readonly List<IClashReport> _clashReports = new List<IClashReport>();

        /// <summary>The clash reports in insertion order.</summary>
        public IEnumerable<IClashReport> ClashReports
        {
            get { return _clashReports; }
        }

        /// <summary>Adds a clash report.</summary>
        public void AddClashReport(IClashReport report)
        {
            _clashReports.Add(report);
        }

        /// <summary>True when no report and no shared record is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && _clashReports.Count == 0;
        }
    }
}
