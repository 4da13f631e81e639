/*
 * Holds model-wide constants: a temp-file suffix, a set-name suffix, and centimetres as the base
 * unit.
 */
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.CPI
{
    public class Core
    {
        public const string TMPFILE_Postfix = "$$$";
        public const string SETNAME_SUFFIX = "new_objects";

        public static EUnit BaseUnit
        {
            get { return EUnit.Centimeter; }
        }

        public static string BaseUnitString
        {
            // Derived from BaseUnit via Util.Unit.ToString, so the two always change together.
            get { return Util.Unit.ToString(BaseUnit); }
        }
    }
}
