using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiSetSection.
    /// </summary>
    public interface ICpiSetSection
    {
        /// <summary>AddSet.</summary>
        void AddSet(ISet set);
        /// <summary>FindSet.</summary>
        ISet FindSet(string id);
        /// <summary>RemoveSet.</summary>
        void RemoveSet(ISet set);
        /// <summary>SetList.</summary>
        IEnumerable<ISet> SetList { get; }
    }
}
