using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiBsSection.
    /// </summary>
    public interface ICpiBsSection : ICpiSection
    {
        /// <summary>AddBsItem.</summary>
        void AddBsItem(IBsItem item);
        /// <summary>Adds a building-structure type.</summary>
        void AddBsType(IBsType type);
        /// <summary>Building-structure types.</summary>
        IEnumerable<IBsType> BsTypes { get; }
        /// <summary>BsItems.</summary>
        IEnumerable<IBsItem> BsItems { get; }
        /// <summary>BsItemsCount.</summary>
        int BsItemsCount { get; }
        /// <summary>Clear.</summary>
        void Clear();
        /// <summary>IsEmpty.</summary>
        bool IsEmpty();
        /// <summary>SetSection.</summary>
        ICpiSetSection SetSection { get; }
    }
}
