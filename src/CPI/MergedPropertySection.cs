/*
 * Stores properties in a two-level dictionary keyed first by object ID and then by property name,
 * so each object ID holds at most one property per name. Lookups by ID and name go straight to the
 * inner entry, while searches by name alone walk every object ID and probe its inner dictionary.
 * Sorted output is rebuilt on each read by ordering object IDs and then names, which is why the
 * sort flag and the sort methods do nothing here. ShiftTo hands the contents to another property
 * section, either copying them one by one or passing over the whole store.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.CPI
{
    public class MergedPropertySection : CpiBaseSection, ICpiPropertySection
    {
        /// <summary>
        /// Outer keys are object IDs and inner keys property names, as AddProperty inserts them;
        /// the field is not readonly because ShiftTo swaps it out.
        /// </summary>
        private DblKeyDictionary<string, string, IProperty> _cpiPropertyDict = new DblKeyDictionary<string, string, IProperty>();

        public MergedPropertySection(ICpiSection parentSection)
        {
            this.ParentSection = parentSection;
        }

        public ICpiSection ParentSection { get; protected set; }

        /// <summary>
        /// Always reports true because PropertiesToSortedList sorts on every read; assignments are
        /// ignored.
        /// </summary>
        public bool IsListSorted
        {
            get { return true; }
            set {}
        }

        /// <summary>
        /// Returns a new list on each read, in whatever order the store enumerates, so callers may
        /// change the list without touching the section.
        /// </summary>
        public IEnumerable<IProperty> PropertiesToList
        {
            get {
                List<IProperty> properties = new List<IProperty>();
                foreach (var dblKey in _cpiPropertyDict) {
                    properties.Add(dblKey.Value);
                }
                return properties;
            }
        }

        public IEnumerable<IProperty> PropertiesToSortedList
        {
            get {
                List<IProperty> properties = new List<IProperty>();

                // An empty store returns the empty list before any sorting work.
                if( _cpiPropertyDict.FirstKeys.Count == 0 )
                    return properties;

                // SortedList orders keys with the default string comparer, and the value repeats
                // the key only because SortedList needs one. For pairs ("b","c"), ("a","z") and
                // ("a","m"), ID "a" comes first and its names are sorted the same way, giving a/m,
                // a/z, b/c.
                SortedList<string, string> firstKeysList = new SortedList<string, string>();

                foreach( string k1 in _cpiPropertyDict.FirstKeys )
                    firstKeysList.Add( k1, k1 );

                foreach( var key in firstKeysList.Keys ) {
                    var secSortedDict = new SortedList<string, IProperty>();

                    var secDict = _cpiPropertyDict.SecondKeys(key);

                    foreach( KeyValuePair<string, IProperty> pair2 in secDict ) {
                        secSortedDict.Add(pair2.Key, pair2.Value);
                    }

                    foreach( var sortedPair in secSortedDict.Values )
                        properties.Add( sortedPair );
                }

                return properties;
            }
        }

        [Obsolete("This property will soon be removed! Call PropertyDictionary or PropertiesToList instead.")]
        public IEnumerable<IProperty> PropertyList { get { return PropertiesToList; } }

        /// <summary>
        /// Exposes the live outer dictionary, not a copy, so edits through it change this section
        /// directly.
        /// </summary>
        public Dictionary<string, Dictionary<string,IProperty>> PropertyDictionary { get { return _cpiPropertyDict.OuterDictionary;} }
        
        public void AddProperty(IProperty property)
        {
            // Only insertion takes this lock; the lookups and removals below do not.
            lock (_cpiPropertyDict) {
				_cpiPropertyDict.Insert(property.ObjID, property.Name, property);
            }
        }

        /// <summary>
        /// Empty because PropertiesToSortedList rebuilds the sorted order on each read.
        /// </summary>
        public void SortPropertiesByObjID()
        {
        }

        public void SortPropertiesByObjIDAndName()
        {
        }

        public IProperty FindProperty(string objId, string name)
        {
			return _cpiPropertyDict[objId, name];
        }

        public IEnumerable<IProperty> FindProperties(string objId)
        {
			// An object ID for which SecondKeys returns null yields an empty list rather than
			// null.
			var subDict = _cpiPropertyDict.SecondKeys(objId);
			if(subDict != null)
				return subDict.Values;
			return new List<IProperty>();
        }

        public List<IProperty> FindPropertiesByName(string propertyName)
        {
            List<IProperty> properties = new List<IProperty>();

			// Probes each object ID's inner dictionary for the name, so the result holds at most
			// one property per object ID.
			foreach (var k1 in _cpiPropertyDict.FirstKeys)
			{
				IProperty property = _cpiPropertyDict[k1, propertyName];
                if (property != null)
                    properties.Add(property);
			}
            
            return properties;
        }

        public List<IProperty> FindPropertiesByNameAndValue(string propertyName, object propertyValue)
        {
            List<IProperty> properties = new List<IProperty>();

			foreach (var k1 in _cpiPropertyDict.FirstKeys)
			{
				IProperty property = _cpiPropertyDict[k1, propertyName];
                // Values are compared by their string forms, so 1 and "1" match, and null matches
                // null.
                if (property != null && property.Value?.ToString() == propertyValue?.ToString())
                    properties.Add(property);
            }
            
            return properties;
        }

        public bool HasPropertyWithName(string propertyName)
        {
			foreach (var k1 in _cpiPropertyDict.FirstKeys)
			{
				var subDict = _cpiPropertyDict.SecondKeys(k1);
				if (subDict.ContainsKey(propertyName))
					return true;
			}
            return false;
        }

        public void RemoveProperty(string objId, string name)
        {
			_cpiPropertyDict.Remove(objId, name);
        }

        public void RemoveProperties(string objId)
        {
			_cpiPropertyDict.Remove(objId);
        }

        public List<IProperty> RemovePropertiesByName(string name)
        {
            List<IProperty> properties = new List<IProperty>();

			// Each match is collected before it is removed so the caller receives the removed
			// properties.
			foreach (var k1 in _cpiPropertyDict.FirstKeys)
			{
				IProperty property = _cpiPropertyDict[k1, name];
                if (property != null)
                {
                    properties.Add(property);
                    _cpiPropertyDict.Remove(k1, name);
                }
            }
            return properties;
        }

        public void RemoveAllProperties()
        {
			_cpiPropertyDict.Clear();
        }

        public void ShiftTo(ICpiPropertySection destSection)
        {
            // A plain CpiPropertySection is cleared and receives each property, then is flagged
            // unsorted so it sorts again; this section is left empty, as for a merged destination.
            CpiPropertySection cpiPropSection = destSection as CpiPropertySection;
            if (cpiPropSection != null)
            {
                cpiPropSection.RemoveAllProperties();

				foreach (var k1 in _cpiPropertyDict.FirstKeys)
				{
					var subDict = _cpiPropertyDict.SecondKeys(k1);
					foreach(IProperty property in subDict.Values)
					{
                    cpiPropSection.AddProperty(property);
				}
                }

				cpiPropSection.IsListSorted = false;
				RemoveAllProperties();
							}
			else
			{//try merged type
				MergedPropertySection mergedPropSection = destSection as MergedPropertySection;
				if(mergedPropSection != null)
				{
					// The destination takes this section's store object itself, dropping its own,
					// and this section starts over with a new empty store; a destination of any
					// other type is left unchanged.
					mergedPropSection._cpiPropertyDict = this._cpiPropertyDict;
					this._cpiPropertyDict = new DblKeyDictionary<string, string, IProperty>();					
				}
			}
        }

        public override bool IsEmpty()
        {
            return _cpiPropertyDict.IsEmpty();
        }

        public override bool IsValid(ValidationContext context)
        {
            bool ret = true;

            // The &= operator does not short-circuit, so every property's IsValid runs even after
            // an earlier check fails.
            ret &= base.IsValid(context);

            foreach( DblKeyValue<string, string, IProperty> kvp in _cpiPropertyDict )
            {
                    ret &= kvp.Value.IsValid(context);
            }

            return ret;
        }             
    }
}
