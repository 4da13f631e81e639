/*
 * Keeps the members of a set in two ID containers: objects already loaded, keyed by ID, and IDs
 * whose objects are not yet available. AddElementID records an ID as unresolved. AddElement or
 * ResolveReferences moves it to the loaded side, and ClearElementList moves every loaded ID back,
 * so through these methods an ID sits in at most one of the two. A third set holds IDs marked
 * unused, which no count or ID list includes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.Geometry3D;

namespace QuariNex.Components.Model.CPI
{
    public class ObjectSet : Set, IObjectSet
    {
        /// <summary>
        /// Loaded members keyed by their own ID; the first object added for an ID stays.
        /// </summary>
        private Dictionary<string, ICpiObject> _elements = new Dictionary<string, ICpiObject>();
        private HashSet<string> _unresolvedIDs = new HashSet<string>();
        /// <summary>
        /// Filled only by AddElementID(id, true) and emptied only by Clear; an ID can be here and
        /// in one of the other two containers at once.
        /// </summary>
        private HashSet<string> _unusedIDs = new HashSet<string>();

        public ObjectSet(IInitializer initObj)
            : base(initObj)
        {
        }

        public ObjectSet(string id, string name)
            : base(id, name)
        {
        }

        public override IEnumerable<string> ElementIDs
        {
            get
            {
                // Builds a new list on each call, loaded IDs first and then unresolved ones, so
                // callers can change it without touching the set.
                List<string> list = new List<string>();
                foreach (var item in this._elements)
                    list.Add(item.Key);
                list.AddRange(this._unresolvedIDs);
                return list;
            }
        }

        public override int ElementIDsCount
        {
            get
            {
                // Counts both containers: 3 loaded and 2 unresolved give 5, and unused IDs are not
                // counted.
                return _elements.Count + _unresolvedIDs.Count;
            }
        }

        /// <summary> 
        /// ID's of a set have two containers to cover object links outside the current file.  
        /// UnresolvedElementIDs contains IDs whose references are not resolved yet.
        /// ElementList contains the loaded elements.
        /// </summary> 
        public IEnumerable<string> UnresolvedElementIDs
        {
            get { return _unresolvedIDs; }
        }

        [Obsolete("This property is obsolete; Use property UnresolvedElementIDsCount instead!!")]
        public int CountUnresolvedElementIDs
        {
            get { return _unresolvedIDs.Count; }
        }

        public int UnresolvedElementIDsCount
        {
            get { return _unresolvedIDs.Count; }
        }

        /// <summary> 
        /// IDs which are registered for this set but have no final reference to any object  
        /// </summary> 
        public IEnumerable<string> UnusedElementIDs
        {
            get { return _unusedIDs; }
        }

        public override IEnumerable<ICpiObject> ElementList
        {
            get { return _elements.Values; }
        }

        public override int ElementListCount
        {
            get
            {
                return _elements.Count;
            }
        }

        public void AddElement(ICpiObject obj)
        {
            // A null object, or one whose ID is already loaded, is ignored, so the existing object
            // is kept.
            if (obj != null && this.FindElement(obj.ID) == null)
            {
                this._elements.Add(obj.ID, obj);
                // Loading an ID that was pending removes it from the unresolved set, which keeps
                // the two containers disjoint.
                this._unresolvedIDs.Remove(obj.ID);
            }
        }

        /// <summary>
        /// An ID whose element is already loaded stays a loaded member only.
        /// </summary>
        public void AddElementID(string id)
        {
            if (!_unresolvedIDs.Contains(id) && !_elements.ContainsKey(id))
                this._unresolvedIDs.Add(id);
            
        }

        public void AddElementID(string id, bool unused)
        {
            // With unused set, the ID goes only to the unused set and is not counted as a member;
            // otherwise it is treated as a pending member.
            if (unused)
            {
                if (!this._unusedIDs.Contains(id))
                    _unusedIDs.Add(id);
            }
            else
            { AddElementID(id); }
        }

        public void RemoveElementID(string id)
        {
            // Drops the ID from both member containers; an entry in the unused set stays.
            _unresolvedIDs.Remove(id);
            RemoveElement(id);
        }

        public void RemoveElement(ICpiObject obj)
        {
                // Matches by the object's ID, so any loaded object with that ID is removed; obj
                // must not be null.
                RemoveElement(obj.ID);
        }

        private void RemoveElement(string id)
        {
            if (_elements == null)
                return;

           this._elements.Remove(id);
        }

        public ICpiObject FindElement(string id)
        {
            ICpiObject obj = null;
            // Returns null instead of throwing when the ID is not loaded; a null id makes the
            // dictionary throw.
            if (this._elements.TryGetValue(id, out obj))
            {
                return obj;
            }

            return null;
        }

        public void ResolveReferences(Project cpiproject)
        {
            // Resolves against the project's CoreModelCpiObject dictionary.
            ResolveReferences<CpiObject>(cpiproject.CoreModelCpiObject);
        }

        /// <summary>
        /// Matches are collected first and removed after the loop, since a HashSet cannot change
        /// while enumerated. An unresolved ID is never loaded as well, so Add meets no key twice.
        /// </summary>
        public void ResolveReferences<TV>(IDictionary<string, TV> dict) where TV : ICpiObject
        {
            List<string> idList = new List<string>();
            TV item;
            foreach (var id in _unresolvedIDs)
            {
                // IDs not present in dict stay unresolved for a later call; a found object is
                // stored under its own ID.
                if (dict.TryGetValue(id, out item))
                {
                    _elements.Add(item.ID, item);
                    idList.Add(item.ID);
                }
            }
            foreach (var foundID in idList)
                _unresolvedIDs.Remove(foundID);
        }

        public void Clear()
        {
            _elements.Clear();
            _unresolvedIDs.Clear();
            _unusedIDs.Clear();
        }

        public void ClearElementList()
        {
            // Each loaded ID is put back as unresolved, so ElementIDsCount stays the same and a
            // later ResolveReferences can load the objects again.
            foreach (var item in _elements)

                if (!this._unresolvedIDs.Contains(item.Key))
                    _unresolvedIDs.Add(item.Key);

            _elements.Clear();
        }

        [Obsolete("This method is obsolete; Use property ElementIDsCount instead!!")]
        public int CountElements()
        {
            return _elements.Count + _unresolvedIDs.Count;
        }

        public bool AddObjectsToSet(IEnumerable<CpiObject> objects)
        {
            // An empty sequence returns true at once; the result is true on every path, whether or
            // not anything was added.
            if (objects.Count() == 0)
                return true;
            else
            {
                foreach (CpiObject element in objects)
                {

                    // ContentType decides which objects qualify; for any value other than the
                    // three listed, nothing is added.
                    switch (this.ContentType)
                    {
                        case "cpiObject":
                            // "cpiObject" sets take objects that
                            // Geometry3D.Common.IsContainerOrChild accepts; AddElement still skips
                            // IDs already loaded.
                            if (Geometry3D.Common.IsContainerOrChild(element))
                                AddElement(element);
                            break;

                        case "geometryObject":
                        case "object3D":
                            // "geometryObject" and "object3D" sets share the IsCompositeOrObject3D
                            // test.
                            if (Geometry3D.Common.IsCompositeOrObject3D(element))
                                AddElement(element);
                            break;
                    }
                }
            }
            return true;
        }
    }
}
