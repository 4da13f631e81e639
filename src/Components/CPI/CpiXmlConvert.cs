using System.Globalization;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Number formatting for CPI-XML: invariant culture, round-trip precision.
    /// </summary>
    public static class CpiXmlConvert
    {
        /// <summary>Formats a double with invariant culture so it reads back to the same value.</summary>
        public static string ToString(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
