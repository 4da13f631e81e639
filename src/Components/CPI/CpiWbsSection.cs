using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// WBS section: work breakdown structures, QTO items, item data and QTO instances.
    /// </summary>
    public class CpiWbsSection : CpiSection, ICpiWbsSection
    {
        private readonly List<IWbs> _wbsList = new List<IWbs>();
        private readonly List<IItem> _qtoItems = new List<IItem>();
        private readonly List<IQtoInstance> _qtoInstances = new List<IQtoInstance>();
        private readonly List<IItemData> _qtoItemData = new List<IItemData>();

        /// <summary>Adds a WBS.</summary>
        public void AddWbs(IWbs wbs)
        {
            _wbsList.Add(wbs);
        }

        /// <summary>WBS records.</summary>
        public IEnumerable<IWbs> WbsList
        {
            get { return _wbsList; }
        }

        /// <summary>Adds a top-level QTO item.</summary>
        public void AddQtoItem(IItem item)
        {
            _qtoItems.Add(item);
        }

        /// <summary>Top-level QTO items.</summary>
        public IEnumerable<IItem> QtoItems
        {
            get { return _qtoItems; }
        }

        /// <summary>Adds a QTO instance.</summary>
        public void AddQtoInstance(IQtoInstance instance)
        {
            _qtoInstances.Add(instance);
        }

        /// <summary>QTO instances.</summary>
        public IEnumerable<IQtoInstance> QtoInstances
        {
            get { return _qtoInstances; }
        }

        /// <summary>Adds the data (formulas and their results) of a QTO item.</summary>
        public void AddQtoItemData(IItemData data)
        {
            _qtoItemData.Add(data);
        }

        /// <summary>The data of the QTO items.</summary>
        public IEnumerable<IItemData> QtoItemData
        {
            get { return _qtoItemData; }
        }

        /// <summary>True when no record of any kind is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && AllEmpty(_wbsList, _qtoItems, _qtoInstances, _qtoItemData);
        }
    }
}
