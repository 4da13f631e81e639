/*
 * Keeps one node of a model tree, with four lists for child containers, generic objects, 2D
 * objects and 3D objects. Each add method appends the child and sets its Parent to this container,
 * and the remove methods clear Parent only when the child was actually in the list. AddElement and
 * RemoveElement pick the list by checking the element's runtime type. The counting, GetChildren,
 * GetOpenings, ChildrenAreDeleted and IsValid members walk the subcontainer tree recursively,
 * while HasChild and FindOpenings look only at direct children. Unit is stored as an EUnit and
 * converted to and from text through Util.Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.Geometry2D;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// Container object with its plain properties, covered contents & location.
    /// </summary>
    public class Container : CpiObject, IContainer
    {
        /// <summary>
        /// Starts as Core.BaseUnit; only the EUnit constructor, the IInitializer constructor and
        /// the Unit setter replace it.
        /// </summary>
        protected EUnit _unit = Core.BaseUnit;
        private List<IContainer> _containers;
        private List<IGenericObject> _genericObjects;
        private List<IObject3D> _objects3D;
        private List<IObject2D> _objects2D;
        /// <summary>
        /// False by default. AddContainer copies a true value down to each container added
        /// afterwards, but nothing here ever sets it back to false.
        /// </summary>
        private bool _isComposite = false;

        public Container(string id, string name) : base(id, name)
        {
            _containers = new List<IContainer>();
            _genericObjects = new List<IGenericObject>();
            _objects2D = new List<IObject2D>();
            _objects3D = new List<IObject3D>();
        }

        public Container(string id, string name, EUnit unit) : base(id, name)
        {
            _unit = unit;
            _containers = new List<IContainer>();
            _genericObjects = new List<IGenericObject>();
            _objects2D = new List<IObject2D>();
            _objects3D = new List<IObject3D>();
        }

        /// <summary>
        /// A null or empty unit string keeps the base unit. Otherwise Enum.Parse needs an exact
        /// EUnit member name, and unknown text throws ArgumentException.
        /// </summary>
        public Container(IInitializer initObj) : this(initObj.Id, initObj.Name)
        {
            if(!String.IsNullOrEmpty(initObj.Unit)){
                _unit = (EUnit)Enum.Parse(typeof(EUnit), initObj.Unit);
            }
        }

        /// <summary>
        /// Id and name come from the base class's parameterless constructor. The lists are still
        /// created here, because the other members dereference them without null checks.
        /// </summary>
        public Container()
        {
            _containers = new List<IContainer>();
            _genericObjects = new List<IGenericObject>();
            _objects2D = new List<IObject2D>();
            _objects3D = new List<IObject3D>();
        }

        #region IContainerBase Members

        public IContainerBase Parent { get; set; }

        #endregion

        #region IContainer Members

        public IEnumerable<IContainer> Containers
        {
            get
            {
                return _containers;
            }
        }

        /// <summary>
        /// These overloads are chosen at compile time by the argument's static type, so a child
        /// held only as ICpiObject has to go through AddElement.
        /// </summary>
        public void AddGeometryObject(IGenericObject o)
        {
            AddGenericObject(o);
        }

        public void AddGeometryObject(IObject2D o)
        {
            AddObject2D(o);
        }

        public void AddGeometryObject(IObject3D o)
        {
            AddObject3D(o);
        }

        /// <summary>
        /// List.Remove returns false when the object is not in this list, so an object owned by
        /// another container keeps its Parent.
        /// </summary>
        public void RemoveGeometryObject(IGenericObject obj)
        {
            if (_genericObjects.Remove(obj))
            {
                obj.Parent = null;
            }
        }

        public void RemoveGeometryObject(IObject2D obj)
        {
            if (_objects2D.Remove(obj))
            {
                obj.Parent = null;
            }
        }

        public void RemoveGeometryObject(IObject3D obj)
        {
            if (_objects3D.Remove(obj))
            {
                obj.Parent = null;
            }
        }

        /// <summary>
        /// The composite flag is only ever pushed onto c, never taken away, and c's existing
        /// subcontainers are not visited. The container is not removed from a previous parent's
        /// list. Adding the same container twice leaves two entries.
        /// </summary>
        public void AddContainer(IContainer c)
        {
            if (IsComposite && !c.IsComposite)
            {
                c.IsComposite = true;
            }
            _containers.Add(c);
            c.Parent = this;
        }

        /// <summary>
        /// Parent is cleared when it is this container, even when the container was not in this
        /// list; a container owned elsewhere keeps its owner.
        /// </summary>
        public void RemoveContainer(IContainer c)
        {
            // Remove drops only the first occurrence, so a container added twice stays listed
            // once.
            if (_containers.Contains(c))
            {
                _containers.Remove(c);
                c.Parent = null;
            }
            if (c.Parent == this)
            {
                c.Parent = null;
            }
        }

        #endregion

        #region IGenericObjects Members

        /// <summary>
        /// Objects 
        /// </summary>
        public virtual IEnumerable<IGenericObject> GenericObjects
        {
            get
            {
                // The list itself is returned, so callers see later adds and
                // removes, and enumerating while the list changes throws.
                return _genericObjects;
            }
        }

        /// <summary>
        /// Counts direct children only, whereas CountGenericObjects also adds up every
        /// subcontainer.
        /// </summary>
        public int GenericObjectsCount
        {
            get
            {
                return _genericObjects.Count;
            }
        }

        public void AddGenericObject(IGenericObject go)
        {
            _genericObjects.Add(go);
            go.Parent = this;
        }

        #endregion

        #region IObjects2D Members

        public IEnumerable<IObject2D> Objects2D
        {
            get
            {
                return _objects2D;
            }
        }

        public int Objects2DCount
        {
            get
            {
                return _objects2D.Count;
            }
        }

        public void AddObject2D(IObject2D obj)
        {
            _objects2D.Add(obj);
            obj.Parent = this;
        }

        #endregion

        #region IObjects3D Members

        public IEnumerable<IObject3D> Objects3D
        {
            get
            {
                return _objects3D;
            }
        }

        public int Objects3DCount
        {
            get
            {
                return _objects3D.Count;
            }
        }

        public void AddObject3D(IObject3D obj)
        {
            _objects3D.Add(obj);
            obj.Parent = this;
        }

        #endregion

        /// <summary>
        /// The getter and setter convert between the stored EUnit and its text form, so reading
        /// back a value that was just set gives the converted text, not necessarily the original
        /// string.
        /// </summary>
        public virtual string Unit
        {
            get
            {
                return Util.Unit.ToString(_unit);
            }
            set
            {
                _unit = Util.Unit.ToUnit(value);
            }
        }

        #region IElementModel Members

        /// <summary>
        /// The order of the checks decides the list when an element implements several interfaces;
        /// for example, something that is both IObject3D and IContainer lands in the 3D list.
        /// Passing this skips the container branch and falls through to the 2D and generic checks.
        /// An element that matches no branch is ignored without error.
        /// </summary>
        public void AddElement(ICpiObject e)
        {
            if (e is IObject3D)
            {
                AddObject3D((IObject3D)e);
            }
            else if (e is IContainer && e!=this)
            {
                AddContainer((IContainer)e);
            }
            else if (e is IObject2D)
            {
                AddObject2D((IObject2D)e);
            }
            else if (e is IGenericObject)
            {
                AddGenericObject((IGenericObject)e);
            }
       }

        /// <summary>
        /// Removes an element from this container. If the element realy
        /// is contined in this container the element's parent property will be set
        /// to null but the element itself won't be destroyed.
        /// </summary>
        /// <param name="e"></param>
        public void RemoveElement(ICpiObject e)
        {
            // The container branch tests the concrete Container class, not IContainer as
            // AddElement does, so other IContainer implementations fall through to the remaining
            // checks and are not removed from the container list.
            if (e is IObject3D)
            {
                if (_objects3D.Remove((IObject3D)e))
                {
                    ((IObject3D)e).Parent = null;
                }
            }
            else if (e is Container)
            {
                if (_containers.Remove((Container)e))
                {
                    ((Container)e).Parent = null;
                }
            }
            else if (e is IObject2D)
            {
                if (_objects2D.Remove((IObject2D)e))
                {
                    ((IObject2D)e).Parent = null;
                }
            }
            else if (e is IGenericObject)
            {
                if (_genericObjects.Remove((IGenericObject)e))
                {
                    ((IGenericObject)e).Parent = null;
                }
            }
        }

        /// <summary>
        /// Only direct children are detached. Deeper descendants keep their links to the
        /// subcontainers that were removed, so those subtrees stay intact on their own.
        /// </summary>
        public void RemoveAll()
        {
            foreach (var item in _containers)
            {
                item.Parent = null;
            }
            _containers.Clear();
            foreach (var item in _genericObjects)
            {
                item.Parent = null;
            }
            _genericObjects.Clear();
            foreach (var item in _objects3D)
            {
                item.Parent = null;
            }
            _objects3D.Clear();
            foreach (var item in _objects2D)
            {
                item.Parent = null;
            }
            _objects2D.Clear();
        }

        #endregion

        /// <summary>
        /// Adds the direct count to each subcontainer's total. For example, 2 objects here plus a
        /// subcontainer that holds 3 gives 5. The foreach casts every subcontainer to Container, so
        /// any other IContainer in the list throws InvalidCastException.
        /// </summary>
        public int CountGenericObjects()
        {
            int count = _genericObjects.Count;
            foreach (Container c in _containers)
            {
                count = count + c.CountGenericObjects();
            }
            return count;
        }

        public int CountObjects3D()
        {
            int count = _objects3D.Count;
            foreach (Container c in _containers)
            {
                count = count + c.CountObjects3D();
            }
            return count;
        }

        public int CountObjects2D()
        {
            int count = _objects2D.Count;
            foreach (Container c in _containers)
            {
                count = count + c.CountObjects2D();
            }
            return count;
        }

        /// <summary>
        /// Counts every container below this one, not including this one. If A holds B and C, and B
        /// holds D, A returns 2 + (1 + 0) + 0 = 3.
        /// </summary>
        public int CountContainers()
        {
            int count = _containers.Count;
            foreach (Container c in _containers)
            {
                count = count + c.CountContainers();
            }
            return count;
        }

        /// <summary>
        /// Sums all four lists at each level across the whole tree. Each subcontainer is counted
        /// once, as an entry in its parent's list, and its own contents are then added by the
        /// recursive call.
        /// </summary>
        public int CountChildren()
        {
            int count = _containers.Count;
            count = count + _genericObjects.Count;
            count = count + _objects3D.Count;
            count = count + _objects2D.Count;
            foreach (Container c in _containers)
            {
                count = count + c.CountChildren();
            }
            return count;
        }

        /// <summary>
        /// The base class has no box. It returns null and discards any value set, and the
        /// Geometry3D subclass overrides both accessors to store a box.
        /// </summary>
        public virtual IOOBB OptOBB
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public virtual IOOBBxy OptOBBxy
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Tests if the container is empty, i.e. that neither it nor any of its subcontainers contains objects.
        /// </summary>
        /// <returns>true if container is empty; false otherwise.</returns>
        public virtual bool IsEmpty()
        {
            // Only objects count toward emptiness, so a tree made only of nested containers with
            // no objects is empty.
            int num = CountGenericObjects();
            num = num + CountObjects2D();
            num = num + CountObjects3D();
            return num == 0;
        }

        /// <summary>
        /// Tests if all children of the container are flagged as deleted.
        /// </summary>
        /// <returns></returns>
        public bool ChildrenAreDeleted()
        {
            // Starts from the number of 3D, generic and container children and subtracts one for
            // each child found deleted; the result is true only if this reaches 0. 2D objects are
            // not counted. Children that are not Object3D, GenericObject or Container are never
            // subtracted, so they make the result false. A container with no children gives 0 and
            // returns true, so an empty subcontainer counts as deleted. For example, two 3D
            // objects with one deleted plus one empty subcontainer gives 3 − 1 − 1 = 1, which
            // returns false.
            int num = _objects3D.Count + _genericObjects.Count + _containers.Count;
            foreach (var item in _objects3D)
            {
                Object3D obj = item as Object3D;
                if (obj != null)
                {
                    if (obj.Deleted)
                    {
                        --num;
                    }
                }
            }
            foreach (var item in _genericObjects)
            {
                GenericObject obj = item as GenericObject;
                if (obj != null)
                {
                    if (obj.Deleted)
                    {
                        --num;
                    }
                }
            }
            foreach (var item in _containers)
            {
                Container obj = item as Container;
                if (obj != null)
                {
                    if (obj.ChildrenAreDeleted())
                    {
                        --num;
                    }
                }
            }
            return num == 0;
        }

        /// <summary>
        /// Orders the 3D objects by ID using the default string comparer. A duplicate or null ID
        /// throws before the list is touched. On success the field points to a new list, so
        /// enumerables taken earlier from Objects3D still see the old order.
        /// </summary>
        public void SortObjects3D()
        {
            SortedDictionary<string, IObject3D> dict = new SortedDictionary<string, IObject3D>();
            foreach (var item in _objects3D)
            {
                dict.Add(item.ID, item);
            }
            _objects3D = dict.Values.ToList();
        }

        /// <summary>
        /// A null type returns everything. Otherwise only the exact types Object3D, Object2D,
        /// GenericObject or this Container class are matched, so a subclass type such as the
        /// Geometry3D container matches nothing. Results list this level's 3D, 2D and generic
        /// objects first, then each subcontainer followed by its own descendants, depth first. The
        /// foreach casts throw on items of any other type.
        /// </summary>
        public List<ICpiObject> GetChildren(Type type)
        {
            List<ICpiObject> list = new List<ICpiObject>();
            if (type == null || type == typeof(Object3D))
            {
                foreach (Object3D item in _objects3D)
                {
                    list.Add(item);
                }
            }
            if (type == null || type == typeof(Object2D))
            {
                foreach (Object2D item in _objects2D)
                {
                    list.Add(item);
                }
            }
            if (type == null || type == typeof(GenericObject))
            {
                foreach (GenericObject item in _genericObjects)
                {
                    list.Add(item);
                }
            }
            foreach (Container item in _containers)
            {
                if (type == null || type == typeof(Container))
                {
                    list.Add(item);
                }
                list.AddRange(item.GetChildren(type));
            }
            return list;
        }

        /// <summary>
        /// Specifies if this container is a composite container.
        /// </summary>
		public bool IsComposite
        {
            get
            {
                return _isComposite;
            }
            set
            {
                _isComposite = value;
            }
        }

        /// <summary>
        /// Unlike GetChildren, this does not recurse: only direct children are searched. It returns
        /// at the first ID match, and a null type searches all four lists.
        /// </summary>
        public bool HasChild(string id, Type type)
        {
            if (type == typeof(Object3D) || type == null)
            {
                foreach (Object3D item in _objects3D)
                {
                    if (item.ID == id)
                    {
                        return true;
                    }
                }
            }
            if (type == typeof(Object2D) || type == null)
            {
                foreach (Object2D item in _objects2D)
                {
                    if (item.ID == id)
                    {
                        return true;
                    }
                }
            }
            if (type == typeof(GenericObject) || type == null)
            {
                foreach (GenericObject item in _genericObjects)
                {
                    if (item.ID == id)
                    {
                        return true;
                    }
                }
            }
            foreach (Container item in _containers)
            {
                if (type == typeof(Container) || type == null)
                {
                    if (item.ID == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at this container's direct 3D objects, taking those flagged Negative whose
        /// RefID equals objID. Openings held in subcontainers are not found here.
        /// </summary>
        public List<Object3D> FindOpenings(string objID)
        {
            List<Object3D> list = new List<Object3D>();
            foreach (Object3D item in _objects3D)
            {
                if (item.Negative && item.RefID == objID)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Collects every Negative 3D object in the whole tree, this level first and then each
        /// subcontainer depth first.
        /// </summary>
        public List<Object3D> GetOpenings()
        {
            List<Object3D> list = new List<Object3D>();
            foreach (Object3D item in _objects3D)
            {
                if (item.Negative)
                {
                    list.Add(item);
                }
            }
            foreach (Container item in _containers)
            {
                list.AddRange(item.GetOpenings());
            }
            return list;
        }

        /// <summary>
        /// Tests if the container's data is valid; when the context allows it, contained objects and subcontainers are checked too.
        /// </summary>
        /// <returns>true if container is valid; false otherwise</returns>
        public override bool IsValid(ValidationContext context)
        {
            // The &= operator does not short-circuit, so every check still runs after one fails
            // and each problem reaches the context.
            var isValid = base.IsValid(context);
            // Unit
            isValid &= CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);

            // Child checks run only when the context allows them. Each child receives the same
            // context, so deeper levels follow the same flag.
            if (context.CanCheckHierachy)
            {
                // 3D-Objects
                foreach (var item in Objects3D)
                {
                    isValid &= item.IsValid(context);
                }
                // Generic objects
                foreach (var item in GenericObjects)
                {
                    isValid &= item.IsValid(context);
                }
                // 2D-Objects
                foreach (var item in Objects2D)
                {
                    isValid &= item.IsValid(context);
                }
                // Subcontainers
                foreach (var item in Containers)
                {
                    isValid &= item.IsValid(context);
                }
            }

            return isValid;
        }
    }
}
