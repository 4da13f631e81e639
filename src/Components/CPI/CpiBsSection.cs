using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Building-structure section: top-level structure items, structure types and their sets.
    /// </summary>
    public class CpiBsSection : CpiSection, ICpiBsSection
    {
        private readonly List<IBsItem> _bsItems = new List<IBsItem>();
        private readonly List<IBsType> _bsTypes = new List<IBsType>();

        /// <summary>Top-level structure items in insertion order.</summary>
        public IEnumerable<IBsItem> BsItems
        {
            get { return _bsItems; }
        }

        /// <summary>Number of top-level structure items.</summary>
        public int BsItemsCount
        {
            get { return _bsItems.Count; }
        }

        /// <summary>Adds a top-level structure item.</summary>
        public void AddBsItem(IBsItem item)
        {
            _bsItems.Add(item);
        }

        /// <summary>Removes all top-level structure items; types and sets stay.</summary>
        public void Clear()
        {
            _bsItems.Clear();
        }

        /// <summary>Adds a structure type.</summary>
        public void AddBsType(IBsType type)
        {
            _bsTypes.Add(type);
        }

        /// <summary>Structure types.</summary>
        public IEnumerable<IBsType> BsTypes
        {
            get { return _bsTypes; }
        }

        /// <summary>True when no item, type or shared record is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && AllEmpty(_bsItems, _bsTypes);
        }
    }
}
