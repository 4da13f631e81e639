using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiFitSection.
    /// </summary>
    public interface ICpiFitSection : ICpiSection
    {
        /// <summary>Adds a top-level performance factor group.</summary>
        void AddPerformanceFactorGroup(IPerformanceFactorGroup group);
        /// <summary>Top-level performance factor groups.</summary>
        IEnumerable<IPerformanceFactorGroup> PerformanceFactorGroups { get; }
        /// <summary>Adds a performance factor held outside a group.</summary>
        void AddPerformanceFactor(IPerformanceFactor factor);
        /// <summary>Performance factors held outside a group.</summary>
        IEnumerable<IPerformanceFactor> PerformanceFactors { get; }
    }
}
