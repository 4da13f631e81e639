using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// @class MergedModel
    /// Collection of properties, used for fast metadata access
    /// </summary>
    public class MergedModel : CpiObjects
    {
        /// <summary>
        /// Each section gets its merged property section at construction, so every lookup below
        /// finds one for the five known section types.
        /// </summary>
        public MergedModel()
        {
            InitPropertySections();
        }

        /// <summary>
        /// Gets all <see cref="IProperty"/> for a specific CPI Object.
        /// </summary>
        /// <param name="objID">The CPI object id.</param>
        /// <param name="sectionType">Type of the section.</param>
        public Dictionary<string, IProperty> GetPropertiesDictionary(String objID, Type sectionType)
        {
            // An unknown section type or an unknown object id both yield a new empty dictionary,
            // never null, so callers may enumerate the result directly.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
            {
                var dic = section.PropertyDictionary;
                Dictionary<string, IProperty> dicNameProp = null;

                // On a hit the section's own inner dictionary is returned, so changes made to it
                // by the caller show up in the model.
                if (dic.TryGetValue(objID, out dicNameProp))
                {
                    return dicNameProp;
                }
            }
            return new Dictionary<string, IProperty>();
        }

        /// <summary>
        /// Determines whether there is a <see cref="IProperty"/> with the supplied propertyName.
        /// Returns true if there is one. 
        /// For improved performance, this method checks only the Name of the <see cref="IProperty"/>. 
        /// It does not check the object to which the property belongs.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public bool HasPropertyWithName(String propertyName, Type sectionType)
        {
            // Checks only whether any object in the section has a property with this name; an
            // unknown section type gives false.
            MergedPropertySection section = GetPropertySection(sectionType);
            return (section != null) && section.HasPropertyWithName(propertyName);
        }

        /// <summary>
        /// Find all <see cref="IProperty"/> of the CPI Object with the supplied object ID 
        /// and returns them in a collection of type <see cref="PropertyLinkedList"/>.
        /// This method returns the properties in the original ordering in thatthey were registered in, 
        /// which is the same as the ordering of the property in the source CPIfile.
        /// </summary>
        /// <param name="objID">The object ID.</param>
        /// <param name="sectionType">Type of the section.</param>
        public IEnumerable<IProperty> FindProperties(String objID, Type sectionType)
        {
            // An unknown section type gives an empty list rather than null.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                return section.FindProperties(objID);

            return new List<IProperty>();
        }

        /// <summary>
        /// Find a specific <see cref="IProperty"/> in the document
        /// </summary>
        /// <param name="objID">The CPI object id.</param>
        /// <param name="propName">Name of the property.</param>
        public IProperty FindProperty(String objID, String propName, Type sectionType)
        {
            // Returns null both for an unknown section type and when no matching property exists.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                return section.FindProperty(objID, propName);

            return null;
        }

        /// <summary>
        /// Find all <see cref="IProperty"/> with the supplied propertyName 
        /// and returns them in a collection of type <see cref="IProperty"/>.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="sectionType">Type of the section.</param>
        public List<IProperty> FindPropertiesByName(String propertyName, Type sectionType)
        {
            // An unknown section type gives a new empty list.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                return section.FindPropertiesByName(propertyName);

            return new List<IProperty>();
        }

        /// <summary>
        /// Find all <see cref="IProperty"/> with the supplied propertyName and propertyValue
        /// and returns them in a collection of type <see cref="IProperty"/>.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The value of the property.</param>
        /// <param name="sectionType">Type of the section.</param>
        public List<IProperty> FindPropertiesByNameAndValue(String propertyName, object propertyValue, Type sectionType)
        {
            // An unknown section type gives a new empty list.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                return section.FindPropertiesByNameAndValue(propertyName, propertyValue);

            return new List<IProperty>();
        }
        /// <summary>
        /// Add a <see cref="IProperty"/> to the <see cref="MergedModel"/>
        /// </summary>
        /// <param name="prop">The <see cref="IProperty"/>to add.</param>
        /// <param name="sectionType">Type of the section.</param>
        public void RegisterCpiProperty(IProperty prop, Type sectionType)
        {
            // For an unknown section type the property is silently dropped, with no error.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                section.AddProperty(prop);
        }


        /// <summary>
        /// Remove the <see cref="IProperty"/> that is supplied in the parameter.
        /// If the <see cref="IProperty"/> cannot be found, nothing will be removed.
        /// </summary>
        /// <param name="prop">The <see cref="IProperty"/> to remove.</param>
        /// <param name="sectionType">Type of the section.</param>
        public void UnRegisterCpiProperty(IProperty prop, Type sectionType)
        {
            // The property is located again by its object id and name, so any registered property
            // with the same pair is removed.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                section.RemoveProperty(prop.ObjID, prop.Name);
        }

        /// <summary>
        /// Removes all <see cref="IProperty"/> with the supplied name
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="sectionType">Type of the section.</param>
        public void UnRegisterCpiPropertiesByName(String propertyName, Type sectionType)
        {
            // Does nothing for an unknown section type.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                section.RemovePropertiesByName(propertyName);
        }

        /// <summary>
        /// Remove a specific <see cref="IProperty"/> with the specified objID and propertyName.
        /// If the supplied <see cref="IProperty"/> cannot be found, nothing will be removed.
        /// </summary>
        /// <param name="objID">The CPI object id.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="sectionType">Type of the section.</param>
        public void UnRegisterCpiProperty(String objID, String propertyName, Type sectionType)
        {
            // Does nothing for an unknown section type.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                section.RemoveProperty(objID, propertyName);
        }

        /// <summary>
        /// Remove all <see cref="IProperty"/> of the CPI Object with the supplied object ID.
        /// If no such <see cref="IProperty"/> are found, nothing will be removed.
        /// </summary>
        /// <param name="objID">The CPI object id.</param>
        /// <param name="sectionType">Type of the section.</param>
        public void UnRegisterCpiProperties(String objID, Type sectionType)
        {
            // Does nothing for an unknown section type.
            MergedPropertySection section = GetPropertySection(sectionType);
            if (section != null)
                section.RemoveProperties(objID);
        }

        /// <summary>
        /// Replaces the property section of each of the five sections; any section not listed here
        /// keeps whatever it had and cannot be reached through GetPropertySection.
        /// </summary>
        private void InitPropertySections()
        {
            ObjectSection.PropertySection = new MergedPropertySection(ObjectSection);
            ActivitySection.PropertySection = new MergedPropertySection(ActivitySection);
            ClashSection.PropertySection = new MergedPropertySection(ClashSection);
            FitSection.PropertySection = new MergedPropertySection(FitSection);
            WbsSection.PropertySection = new MergedPropertySection(WbsSection);
        }

        /// <summary>
        /// Matches the exact interface type only: a derived or implementing type does not match and
        /// gives null.
        /// </summary>
        private MergedPropertySection GetPropertySection(Type sectionType)
        {
            MergedPropertySection section = null;
            if (sectionType == typeof(ICpiObjectSection))
            {
                // The cast gives null if the property section has been replaced by a different
                // kind, and every public method then takes its not-found path.
                section = ObjectSection.PropertySection as MergedPropertySection;
            }
            else if (sectionType == typeof(ICpiActivitySection))
            {
                section = ActivitySection.PropertySection as MergedPropertySection;
            }
            else if (sectionType == typeof(ICpiClashSection))
            {
                section = ClashSection.PropertySection as MergedPropertySection;
            }
            else if (sectionType == typeof(ICpiFitSection))
            {
                section = FitSection.PropertySection as MergedPropertySection;
            }
            else if (sectionType == typeof(ICpiWbsSection))
            {
                section = WbsSection.PropertySection as MergedPropertySection;
            }
            return section;
        }
    }
}
