using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiPropertySection.
    /// </summary>
    public interface ICpiPropertySection
    {
        /// <summary>AddProperty.</summary>
        void AddProperty(IProperty property);
        /// <summary>FindProperty.</summary>
        IProperty FindProperty(string objId, string name);
        /// <summary>PropertyList.</summary>
        IEnumerable<IProperty> PropertyList { get; }
        /// <summary>RemoveProperties.</summary>
        void RemoveProperties(string objId);
        /// <summary>RemovePropertiesByName.</summary>
        List<IProperty> RemovePropertiesByName(string name);
        /// <summary>RemoveProperty.</summary>
        void RemoveProperty(string objId, string name);
        /// <summary>SortPropertiesByObjID.</summary>
        void SortPropertiesByObjID();
    }
}
