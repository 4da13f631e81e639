using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Fit (performance factor) section: factor groups and loose factors.
    /// </summary>
    public class CpiFitSection : CpiSection, ICpiFitSection
    {
        private readonly List<IPerformanceFactorGroup> _groups = new List<IPerformanceFactorGroup>();
        private readonly List<IPerformanceFactor> _factors = new List<IPerformanceFactor>();

        /// <summary>Adds a top-level performance factor group.</summary>
        public void AddPerformanceFactorGroup(IPerformanceFactorGroup group)
        {
            _groups.Add(group);
        }

        /// <summary>Top-level performance factor groups.</summary>
        public IEnumerable<IPerformanceFactorGroup> PerformanceFactorGroups
        {
            get { return _groups; }
        }

        /// <summary>Adds a performance factor held outside a group.</summary>
        public void AddPerformanceFactor(IPerformanceFactor factor)
        {
            _factors.Add(factor);
        }

        /// <summary>Performance factors held outside a group.</summary>
        public IEnumerable<IPerformanceFactor> PerformanceFactors
        {
            get { return _factors; }
        }

        /// <summary>True when no record of any kind is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && AllEmpty(_groups, _factors);
        }
    }
}
