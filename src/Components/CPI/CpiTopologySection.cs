using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Topology section: contact and intersection lists, height references and their relations.
    /// </summary>
    public class CpiTopologySection : CpiBaseSection, ICpiTopologySection
    {
        private readonly List<IContactList> _contactLists = new List<IContactList>();
        private readonly List<IIntersectionList> _intersectionLists = new List<IIntersectionList>();
        private readonly List<IHRef> _hRefs = new List<IHRef>();
        private readonly List<IHRefRel> _hRefRels = new List<IHRefRel>();

        /// <summary>Adds a contact list.</summary>
        public void AddContactList(IContactList list)
        {
            _contactLists.Add(list);
        }

        /// <summary>Contact lists.</summary>
        public IEnumerable<IContactList> ContactLists
        {
            get { return _contactLists; }
        }

        /// <summary>Adds an intersection list.</summary>
        public void AddIntersectionList(IIntersectionList list)
        {
            _intersectionLists.Add(list);
        }

        /// <summary>Intersection lists.</summary>
        public IEnumerable<IIntersectionList> IntersectionLists
        {
            get { return _intersectionLists; }
        }

        /// <summary>Adds a height reference.</summary>
        public void AddHRef(IHRef href)
        {
            _hRefs.Add(href);
        }

        /// <summary>Height references.</summary>
        public IEnumerable<IHRef> HRefs
        {
            get { return _hRefs; }
        }

        /// <summary>Adds an object-to-height-reference relation.</summary>
        public void AddHRefRel(IHRefRel rel)
        {
            _hRefRels.Add(rel);
        }

        /// <summary>Object-to-height-reference relations.</summary>
        public IEnumerable<IHRefRel> HRefRels
        {
            get { return _hRefRels; }
        }

        /// <summary>Drops every contact, intersection and height relation that names the object.</summary>
        public void RemoveObjectReferences(string id)
        {
            foreach (IContactList list in _contactLists)
            {
                list.RemoveContacts(id);
            }
            foreach (IIntersectionList list in _intersectionLists)
            {
                list.RemoveIntersections(id);
            }
            _hRefRels.RemoveAll(rel => rel.ObjID == id);
        }

        /// <summary>True when nothing is held.</summary>
        public override bool IsEmpty()
        {
            return _contactLists.Count == 0 && _intersectionLists.Count == 0 && _hRefs.Count == 0 && _hRefRels.Count == 0;
        }
    }
}
