using Collections = System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.CPI
{
    public class Common
    {
        public static Collections.IEnumerable<Collections.KeyValuePair<string, string>> SortFilesByCreatedDate(Collections.Dictionary<ICpiContext, Collections.KeyValuePair<string, string>> contextList)
        {
            // Newest first by the context creation time; entries with equal times are kept in the
            // dictionary's enumeration order, which is not guaranteed.
            return contextList.OrderByDescending(kvp => kvp.Key.CreatedTime).Select(kvp => kvp.Value);
        }
        public static Collections.IEnumerable<string> SortFilesByCreatedDate(Collections.Dictionary<ICpiContext, string> contextList)
        {
            // The same ordering as the overload above, with plain path strings as the values.
            return contextList.OrderByDescending(kvp => kvp.Key.CreatedTime).Select(kvp => kvp.Value);
        }
    }
}
