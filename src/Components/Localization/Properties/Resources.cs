namespace QuariNex.Components.Localization.Properties
{
    /// <summary>
    /// The library's user-visible texts (English).
    /// </summary>
    public static class Resources
    {
        /// <summary>Name of the building structure's root item.</summary>
        public static string Components_TXT_BuildingStructure => "Building structure";
        /// <summary>Property-grid category of composite data.</summary>
        public static string Components_TXT_Composite => "Composite";
        /// <summary>Invalid object; {0} type.</summary>
        public static string Components_TXT_CpiObjectIsInvalid => "The {0} object is invalid.";
        /// <summary>Invalid object; {0} type, {1} id.</summary>
        public static string Components_TXT_CpiObjectIsInvalidWithId => "The {0} object with ID '{1}' is invalid.";
        /// <summary>Invalid object; {0} type, {1} id, {2} name.</summary>
        public static string Components_TXT_CpiObjectIsInvalidWithIdName => "The {0} object with ID '{1}' and name '{2}' is invalid.";
        /// <summary>Invalid object; {0} type, {1} name.</summary>
        public static string Components_TXT_CpiObjectIsInvalidWithName => "The {0} object named '{1}' is invalid.";
        /// <summary>Property-grid label of the description.</summary>
        public static string Components_TXT_Description => "Description";
        /// <summary>Prefix of an old-style duplicate warning.</summary>
        public static string Components_TXT_Duplicate => "Duplicate: ";
        /// <summary>Prefix of an old-style extended duplicate warning.</summary>
        public static string Components_TXT_ExtendedDuplicate => "Duplicate (extended): ";
        /// <summary>Property-grid label of the composite flag.</summary>
        public static string Components_TXT_IsComposite => "Is composite";
        /// <summary>Value: the object is part of a composite.</summary>
        public static string Components_TXT_IsCompositeChild => "Part of a composite";
        /// <summary>Value: the object is no composite.</summary>
        public static string Components_TXT_IsNoComposite => "No composite";
        /// <summary>Name of the model-extensions part.</summary>
        public static string Components_TXT_ModelExtensions => "Model extensions";
        /// <summary>Property-grid label of the negative flag.</summary>
        public static string Components_TXT_Negative => "Negative";
        /// <summary>Value: not negative.</summary>
        public static string Components_TXT_NegativeFalse => "No";
        /// <summary>Value: negative.</summary>
        public static string Components_TXT_NegativeTrue => "Yes";
        /// <summary>Default name of a new object set.</summary>
        public static string Components_TXT_NewObjectSet => "New object set {0}";
        /// <summary>Default name of a new smart set.</summary>
        public static string Components_TXT_NewSmartSet => "New smart set {0}";
        /// <summary>A value outside its range; {0} the minimum, {1} the maximum.</summary>
        public static string Components_TXT_OutOfRange => "The value is out of range ({0} to {1}).";
        /// <summary>A required value is missing.</summary>
        public static string Components_TXT_PropertyNotNull => "The value must not be empty.";
        /// <summary>A value is too long; {0} the maximum length.</summary>
        public static string Components_TXT_PropertyTooLong => "The value is longer than {0} characters.";
        /// <summary>Invalid value; {0} property, {1} value, {2} reason.</summary>
        public static string Components_TXT_PropertyValueIsInvalid => "Property '{0}' with value '{1}': {2}";
        /// <summary>Tessellation error: inconsistent.</summary>
        public static string Components_TXT_TessellationIsInconsistent => "The tessellation is inconsistent.";
        /// <summary>Tessellation error: not planar.</summary>
        public static string Components_TXT_TessellationNotPlanar => "The polygon is not planar.";
        /// <summary>Prefix of an old-style unique warning.</summary>
        public static string Components_TXT_Unique => "Unique: ";
        /// <summary>Name of a working space.</summary>
        public static string Components_TXT_WorkingSpace => "Working space";
        /// <summary>Suffix of a working space's name; {0} a running number.</summary>
        public static string Components_TXT_WorkingSpaceExtension => " - working space {0}";
        /// <summary>Name of the working spaces' model part.</summary>
        public static string Components_TXT_WorkingSpaces => "WorkingSpaces";
    }
}
