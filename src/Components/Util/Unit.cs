using System;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// Conversions between <see cref="EUnit"/>, the unit strings of .cpixml files and the base unit
    /// (centimetres).
    /// </summary>
    public static class Unit
    {
        /// <summary>
        /// Factor that converts a length in unit u to centimetres; throws for EUnit.unknown.
        /// </summary>
        public static double Scale(EUnit u)
        {
            switch (u)
            {
                case EUnit.mm: return 0.1;
                case EUnit.cm: return 1.0;
                case EUnit.m: return 100.0;
                default: throw new ArgumentException("No scale factor for unit '" + u + "'.", "u");
            }
        }

        /// <summary>
        /// File string of a unit ("mm", "cm", "m"; "unknown" for EUnit.unknown).
        /// </summary>
        public static string ToString(EUnit u)
        {
            switch (u)
            {
                case EUnit.mm: return "mm";
                case EUnit.cm: return "cm";
                case EUnit.m: return "m";
                default: return "unknown";
            }
        }

        /// <summary>
        /// Parses a unit name (any <see cref="EUnit"/> name, case-insensitive, surrounding blanks
        /// ignored); null, empty, numeric or unrecognised text gives EUnit.unknown.
        /// </summary>
        public static EUnit ToUnit(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return EUnit.unknown;
            }
            string name = s.Trim();
            EUnit u;
            if (char.IsLetter(name[0]) && Enum.TryParse(name, true, out u) && Enum.IsDefined(typeof(EUnit), u))
            {
                return u;
            }
            return EUnit.unknown;
        }
    }
}
