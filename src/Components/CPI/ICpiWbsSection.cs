using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiWbsSection.
    /// </summary>
    public interface ICpiWbsSection : ICpiSection
    {
        /// <summary>Adds a WBS.</summary>
        void AddWbs(IWbs wbs);
        /// <summary>WBS records.</summary>
        IEnumerable<IWbs> WbsList { get; }
        /// <summary>Adds a top-level QTO item.</summary>
        void AddQtoItem(IItem item);
        /// <summary>Top-level QTO items.</summary>
        IEnumerable<IItem> QtoItems { get; }
        /// <summary>Adds a QTO instance.</summary>
        void AddQtoInstance(IQtoInstance instance);
        /// <summary>QTO instances.</summary>
        IEnumerable<IQtoInstance> QtoInstances { get; }
        /// <summary>Adds the data of a QTO item.</summary>
        void AddQtoItemData(IItemData data);
        /// <summary>The data of the QTO items.</summary>
        IEnumerable<IItemData> QtoItemData { get; }
    }
}
