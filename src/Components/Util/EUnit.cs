namespace QuariNex.Components.Util
{
    /// <summary>
    /// Length units; the short names are the unit strings of .cpixml files (parsed with Enum.Parse),
    /// the long names are aliases of the same values.
    /// </summary>
    public enum EUnit
    {
        /// <summary>Unit not given or not recognised.</summary>
        unknown = 0,
        /// <summary>Millimetre.</summary>
        mm = 1,
        /// <summary>Centimetre, the model base unit.</summary>
        cm = 2,
        /// <summary>Alias of <see cref="cm"/>.</summary>
        Centimeter = cm,
        /// <summary>Metre.</summary>
        m = 3,
        /// <summary>Alias of <see cref="m"/>.</summary>
        Meter = m
    }
}
