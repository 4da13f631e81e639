using System;
using System.Collections.Generic;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// Section and ID filter for reading. An empty filter excludes nothing; once a section path is
    /// included, only included paths, their parents and their children are read. IDs included for a
    /// section limit that section to those IDs.
    /// </summary>
    public class ModelFilter
    {
        private readonly List<Type[]> _includedPaths = new List<Type[]>();
        private readonly Dictionary<Type, Dictionary<Type, HashSet<string>>> _includedIds = new Dictionary<Type, Dictionary<Type, HashSet<string>>>();

        /// <summary>Resets the filter so that nothing is excluded.</summary>
        public void Clear()
        {
            _includedPaths.Clear();
            _includedIds.Clear();
        }

        /// <summary>Includes a section given by its path of section types, outermost first.</summary>
        public void IncludeSection(params Type[] sectionPath)
        {
            if (sectionPath != null && sectionPath.Length > 0)
            {
                _includedPaths.Add((Type[])sectionPath.Clone());
            }
        }

        /// <summary>Includes one object ID for a section; a null parent stands for any parent section.</summary>
        public void IncludeIdForSection(Type parent, Type section, string id)
        {
            Type parentKey = parent ?? typeof(object);
            Dictionary<Type, HashSet<string>> bySection;
            if (!_includedIds.TryGetValue(parentKey, out bySection))
            {
                bySection = new Dictionary<Type, HashSet<string>>();
                _includedIds.Add(parentKey, bySection);
            }
            HashSet<string> ids;
            if (!bySection.TryGetValue(section, out ids))
            {
                ids = new HashSet<string>();
                bySection.Add(section, ids);
            }
            ids.Add(id);
        }

        /// <summary>
        /// True when the section path is not to be read: sections are included and the path is
        /// neither a prefix nor an extension of an included path.
        /// </summary>
        public bool IsSectionExcluded(params Type[] sectionPath)
        {
            if (_includedPaths.Count == 0)
            {
                return false;
            }
            foreach (Type[] included in _includedPaths)
            {
                int n = Math.Min(included.Length, sectionPath.Length);
                bool match = true;
                for (int i = 0; i < n && match; i++)
                {
                    match = included[i] == sectionPath[i];
                }
                if (match)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when IDs were included for the section (under this parent or any parent) and the
        /// given ID is not one of them.
        /// </summary>
        public bool IsIdExcluded(Type parent, Type section, string id)
        {
            bool restricted = false;
            foreach (Type parentKey in new Type[] { parent ?? typeof(object), typeof(object) })
            {
                Dictionary<Type, HashSet<string>> bySection;
                HashSet<string> ids;
                if (_includedIds.TryGetValue(parentKey, out bySection) && bySection.TryGetValue(section, out ids))
                {
                    if (ids.Contains(id))
                    {
                        return false;
                    }
                    restricted = true;
                }
            }
            return restricted;
        }
    }
}
