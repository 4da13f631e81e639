using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiTopologySection.
    /// </summary>
    public interface ICpiTopologySection
    {
        /// <summary>Adds a contact list.</summary>
        void AddContactList(IContactList list);
        /// <summary>Contact lists.</summary>
        IEnumerable<IContactList> ContactLists { get; }
        /// <summary>Adds an intersection list.</summary>
        void AddIntersectionList(IIntersectionList list);
        /// <summary>Intersection lists.</summary>
        IEnumerable<IIntersectionList> IntersectionLists { get; }
        /// <summary>Adds a height reference.</summary>
        void AddHRef(IHRef href);
        /// <summary>Height references.</summary>
        IEnumerable<IHRef> HRefs { get; }
        /// <summary>Adds an object-to-height-reference relation.</summary>
        void AddHRefRel(IHRefRel rel);
        /// <summary>Object-to-height-reference relations.</summary>
        IEnumerable<IHRefRel> HRefRels { get; }
        /// <summary>RemoveObjectReferences.</summary>
        void RemoveObjectReferences(string id);
    }
}
