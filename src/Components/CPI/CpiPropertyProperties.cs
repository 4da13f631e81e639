namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Name, XSD data type (e.g. "xs:string"), value and unit of a property.
    /// </summary>
    public class CpiPropertyProperties
    {
        /// <summary>Creates the record.</summary>
        public CpiPropertyProperties(string name, string dataType, object value, string unit)
        {
            Name = name;
            DataType = dataType;
            Value = value;
            Unit = unit;
        }

        /// <summary>Property name.</summary>
        public string Name { get; set; }

        /// <summary>XSD data type.</summary>
        public string DataType { get; private set; }

        /// <summary>Property value.</summary>
        public object Value { get; set; }

        /// <summary>Unit name, or null.</summary>
        public string Unit { get; private set; }
    }
}
