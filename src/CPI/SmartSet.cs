using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using Model = QuariNex.Components.Model;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.WbsSection;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Model.ModelBase;

using System.Collections;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.CPI {
    /// <summary>
    /// Set whose elements come from a rule and are stored by ID.
    /// </summary>
    public class SmartSet : Set, ISmartSet {
        public SmartSet(IInitializer initObj) : base(initObj) {
        }

        public SmartSet(string ID, string name) : base(ID, name) { }

        private string _rule = string.Empty;
        /// <summary>
        /// Gets or sets the rule to update the elements.
        /// </summary>
        public string Rule {
            get { return _rule; }
            set {
                // Only a real change marks the element list stale; setting the same rule again
                // does not.
                if (value != _rule) {
                    _rule = value;
                    ElementListNeedsUpdate = true;
                }
            }
        }

        private Dictionary<string, ICpiObject> _elements = new Dictionary<string, ICpiObject>();
        /// <summary>
        /// Gets the element ids as enumerator.
        /// </summary>
        public override IEnumerable<string> ElementIDs {
            get {
                return _elements.Keys;
            }
        }

        /// <summary>
        /// Gets the element ids count.
        /// </summary>
        public override int ElementIDsCount {
            get {
                return _elements.Count;
            }
        }

        /// <summary>
        /// Gets the elements as enumerator.
        /// </summary>
        public override IEnumerable<ICpiObject> ElementList {
            get {
                return _elements.Values;
            }
        }

        /// <summary>
        /// Gets the elements count.
        /// </summary>
        public override int ElementListCount {
            get {
                return _elements.Count;
            }
        }

        /// <summary>
        /// Checks if the specified object is an element and referenced by this set.
        /// </summary>
        /// <param name="objId">The object identifier.</param>
        /// <returns></returns>
        public bool Contains(string objId) {
            // Throws on a null ID, as Dictionary keys cannot be null.
            if (_elements.ContainsKey(objId))
                return true;
            return false;
        }

        /// <summary>
        /// Sets the flag that the element list needs refresing
        /// </summary>
        public void Invalidate() {
            ElementListNeedsUpdate = true;
        }

        public bool ElementListNeedsUpdate { get; private set; }

        /// <summary>
        /// Replaces the rule and elements in one step and clears the stale flag without going
        /// through the Rule setter.
        /// </summary>
        public void UpdateElementList(string rule, Dictionary<string, ICpiObject> elements) {
            ElementListNeedsUpdate = false;
            _rule = rule;
            _elements.Clear();
            // Null input leaves the set empty and no longer marked stale.
            if (elements == null) {
                return;
            }
            // Each value is cast to CpiObject, so an entry of another ICpiObject type throws.
            foreach (CpiObject cpiObj in elements.Values) {
                if (cpiObj == null) {
                    continue;
                }
                // Only objects matching ContentType are kept; an unknown or null ContentType
                // leaves the set empty.
                switch (ContentType) {
                    case "cpiObject":
                        if (!Geometry3D.Common.IsContainerOrChild(cpiObj)) {
                            continue;
                        }
                        break;
                    case "geometryObject":
                    case "object3D":
                        if (!Geometry3D.Common.IsCompositeOrObject3D(cpiObj)) {
                            continue;
                        }
                        break;
                    default:
                        continue;
                }
                // Keyed by the object's own ID, not the input key; two objects with the same ID
                // throw.
                _elements.Add(cpiObj.ID, cpiObj);
            }
        }
    }
}
