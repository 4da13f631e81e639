/*
 * Represents one node of a building-structure tree: a type, an optional geometry container kept in
 * step with its ID, child items with a back-link to their parent, and a list of sets. The object
 * list is a cache built from those sets. AddBsSet, RemoveBsSet and InvalidateObjectList mark it
 * stale, and reading ObjectList rebuilds it through UpdateObjectList(false), which leaves out
 * negative Object3D elements. Validation checks the container ID and, when the context allows
 * hierarchy checks, recurses into every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using Set = QuariNex.Components.Model.CPI.Set;

namespace QuariNex.Components.Model.BuildingStructure
{
    public class BsItem : CpiObject, IBsItem
    {
        #region members

        private BsType _type;
        private string _containerID;
        private Geometry3D.Container _container;
        private IBsItem _parent;
        private List<IBsItem> _bsChildren = new List<IBsItem>();
        /// <summary>
        /// Stays null until the first UpdateObjectList call, and IsEmpty treats null as no object
        /// children.
        /// </summary>
        private List<CpiObject> _objectChildren;
        private List<Set> _bsSets = new List<Set>();
        /// <summary>
        /// Starts true so the first read of ObjectList builds the cache; each change to the sets
        /// sets it back to true.
        /// </summary>
        private bool _updateObjectList = true;

        #endregion

        #region ctors

        public BsItem(string id, string name) : base(id, name)
        { }

        public BsItem(IInitializer initializer) : this(initializer.Id, initializer.Name)
        { }

        #endregion

        #region IBsItem implementation

        public IBsType Type
        {
            get { return _type; }
            set
            {
                // The as-cast means an IBsType that is not a BsType is stored as null, so the
                // getter then returns null.
                _type = value as BsType;
            }
        }

        public string ContainerID
        {
            get
            {
                return _containerID;
            }
            set
            {
                _containerID = value;
                // Clearing the ID also drops the container object, but a non-null ID leaves
                // _container unchanged, so the two can disagree until Container is set.
                if (_containerID == null)
                {
                    _container = null;
                }
            }
        }

        public IContainer Container
        {
            get
            {
                return _container;
            }
            set
            {
                // A value that is not a Geometry3D.Container stores null and also clears the ID;
                // otherwise the ID is copied from the container.
                _container = value as Geometry3D.Container;
                if(_container == null)
                {
                    _containerID = null;
                }else
                {
                    _containerID = _container.ID;
                }
            }
        }

        public IEnumerable<ISet> BsSets
        {
            get { return _bsSets.Cast<ISet>(); }
        }

        public bool IsEmpty()
        {
            // Reads the cached object list as it stands, without rebuilding it, so a stale or
            // unbuilt cache does not make the item non-empty.
            if (_bsSets != null && _bsSets.Count > 0)
                return false;

            if (_objectChildren != null && _objectChildren.Count > 0)
                return false;

            if (_bsChildren != null && _bsChildren.Count > 0)
                return false;

            return true;
        }

        public void AddBsSet(ISet set)
        {
            var modelSet = set as Set;
            // Sets that are not model Set instances are ignored, and nothing stops the same set
            // from being added twice.
            if (modelSet != null)
            {
                _bsSets.Add(modelSet);
                _updateObjectList = true;
            }
        }

        public void RemoveBsSet(ISet set)
        {
            var modelSet = set as Set;
            if (modelSet != null)
            {
                // The list is marked stale only when something was actually removed; List.Remove
                // takes the first occurrence.
                if (_bsSets.Contains(modelSet))
                {
                    _bsSets.Remove(modelSet);
                    _updateObjectList = true;
                }
            }
        }

        public bool ObjectListNeedsUpdate
        {
            get { return _updateObjectList; }
        }

        public void InvalidateObjectList()
        {
            _updateObjectList = true;
        }

        public void UpdateObjectList(bool includeNegativeObjects)
        {
            // Once built, the list is not rebuilt for a different includeNegativeObjects value;
            // UpdateObjectList(true) followed by reading ObjectList returns the list with
            // negatives until something invalidates it.
            if (!_updateObjectList)
                return;

            _updateObjectList = false;

            List<CpiObject> newObjectList = new List<CpiObject>();
            foreach (var bsSet in _bsSets)
            {
                // Only sets whose content type is "object3D" or "geometryObject" contribute
                // elements.
                if (bsSet.ContentType != "object3D" && bsSet.ContentType != "geometryObject")
                    continue;

                foreach (var element in bsSet.ElementList)
                {
                    var object3D = element as Object3D;
                    // A negative Object3D is skipped here when negatives are excluded and falls
                    // through to the later type checks; elements matching none of the three checks
                    // are dropped.
                    if (object3D != null && (includeNegativeObjects || !object3D.Negative))
                    {
                        newObjectList.Add(object3D);
                        continue;
                    }
                    var genericObject = element as GenericObject;
                    if (genericObject != null)
                    {
                        newObjectList.Add(genericObject);
                        continue;
                    }
                    var container = element as Geometry3D.Container;
                    // A container is included only when it is composite.
                    if (container != null && container.IsComposite)
                    {
                        newObjectList.Add(container);
                        continue;
                    }
                }
            }

            // The cache is replaced as a whole rather than updated in place.
            _objectChildren = newObjectList;
        }

        public IEnumerable<CpiObject> ObjectList
        {
            get
            {
                // This path always rebuilds with negative objects excluded.
                if (_objectChildren == null || _updateObjectList)
                    UpdateObjectList(false);

                return _objectChildren;
            }
        }

        public IBsItem Parent
        {
            get { return _parent; }
        }

        public IEnumerable<IBsItem> Children
        {
            get { return _bsChildren; }
        }

        #endregion
        #region ICpiObject implementation

        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            // ContainerID is checked against a length limit of 128.
            ok &= CpiValidator.ValidateProperty(this, "ContainerID", ContainerID, 128, true, context);
            if (context.CanCheckHierachy)
            {
                foreach (var child in Children)
                {
                    // Using &= instead of an early return lets every child run its own validation
                    // even after one fails.
                    ok &= child.IsValid(context);
                }
            }
            return ok;
        }

        #endregion

        public bool HasChild(string id)
        {
            // Matches children by their ContainerID, not by their own ID.
            foreach (var child in _bsChildren)
            {
                if (child.ContainerID == id)
                    return true;
            }

            return false;
        }

        #region child handling

        public void AddChild(IBsItem child)
        {
            // Only BsItem children are accepted, because the parent link is written to the
            // concrete field; other implementations are ignored.
            if (child is BsItem)
            {
                _bsChildren.Add(child);
                ((BsItem)child)._parent = this;
            }
        }

        public void RemoveChild(BsItem child)
        {
            // The parent link is cleared only if the child was actually in this item's list.
            if (_bsChildren.Remove(child))
            {
                child._parent = null;
            }
        }

        #endregion
    }
}
