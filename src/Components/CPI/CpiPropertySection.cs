using System;
using System.Collections.Generic;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Default property section: properties in reading order, indexed by object id and name.
    /// </summary>
    public class CpiPropertySection : CpiBaseSection, ICpiPropertySection
    {
        private List<IProperty> _properties = new List<IProperty>();
        private readonly Dictionary<string, Dictionary<string, IProperty>> _index = new Dictionary<string, Dictionary<string, IProperty>>();

        /// <summary>True while the list is ordered by object id; adding clears it.</summary>
        public bool IsListSorted { get; set; }

        /// <summary>All properties in list order.</summary>
        public IEnumerable<IProperty> PropertyList
        {
            get { return _properties; }
        }

        /// <summary>Adds a property; one with the same object id and name is replaced in place.</summary>
        public void AddProperty(IProperty property)
        {
            Dictionary<string, IProperty> byName = GetByName(property.ObjID, true);
            IProperty old;
            if (byName.TryGetValue(property.Name, out old))
            {
                _properties[_properties.IndexOf(old)] = property;
            }
            else
            {
                _properties.Add(property);
                IsListSorted = false;
            }
            byName[property.Name] = property;
        }

        /// <summary>The property of the object with this name, or null.</summary>
        public IProperty FindProperty(string objId, string name)
        {
            Dictionary<string, IProperty> byName = GetByName(objId, false);
            IProperty prop = null;
            if (byName != null && name != null)
            {
                byName.TryGetValue(name, out prop);
            }
            return prop;
        }

        /// <summary>Removes all properties of the object.</summary>
        public void RemoveProperties(string objId)
        {
            string key = objId ?? string.Empty;
            if (_index.Remove(key))
            {
                _properties.RemoveAll(p => (p.ObjID ?? string.Empty) == key);
            }
        }

        /// <summary>Removes the property of the object with this name.</summary>
        public void RemoveProperty(string objId, string name)
        {
            Dictionary<string, IProperty> byName = GetByName(objId, false);
            IProperty prop;
            if (byName != null && name != null && byName.TryGetValue(name, out prop))
            {
                byName.Remove(name);
                if (byName.Count == 0)
                {
                    _index.Remove(objId ?? string.Empty);
                }
                _properties.Remove(prop);
            }
        }

        /// <summary>Removes every property with this name and returns them.</summary>
        public List<IProperty> RemovePropertiesByName(string name)
        {
            List<IProperty> removed = _properties.FindAll(p => p.Name == name);
            foreach (IProperty prop in removed)
            {
                RemoveProperty(prop.ObjID, prop.Name);
            }
            return removed;
        }

        /// <summary>Removes all properties.</summary>
        public void RemoveAllProperties()
        {
            _properties.Clear();
            _index.Clear();
        }

        /// <summary>Orders the list by object id (ordinal, stable), keeping each object's order.</summary>
        public void SortPropertiesByObjID()
        {
            if (!IsListSorted)
            {
                List<IProperty> sorted = new List<IProperty>(_properties.Count);
                sorted.AddRange(System.Linq.Enumerable.OrderBy(_properties, p => p.ObjID ?? string.Empty, StringComparer.Ordinal));
                _properties = sorted;
                IsListSorted = true;
            }
        }

        /// <summary>True when no property is held.</summary>
        public override bool IsEmpty()
        {
            return _properties.Count == 0;
        }

        /// <summary>Validates every property.</summary>
        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            foreach (IProperty prop in _properties)
            {
                ok &= prop.IsValid(context);
            }
            return ok;
        }

        private Dictionary<string, IProperty> GetByName(string objId, bool create)
        {
            string key = objId ?? string.Empty;
            Dictionary<string, IProperty> byName;
            if (!_index.TryGetValue(key, out byName) && create)
            {
                byName = new Dictionary<string, IProperty>();
                _index.Add(key, byName);
            }
            return byName;
        }
    }
}
