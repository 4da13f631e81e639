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

        /// <summary>
        /// Writes the message to the console and returns the start time for FinishTiming.
        /// </summary>
        public static System.DateTime StartTiming(string message)
        {
            System.Console.WriteLine(message);
            return System.DateTime.Now;
        }

        /// <summary>
        /// Writes the message with the time passed since start to the console.
        /// </summary>
        public static void FinishTiming(string message, System.DateTime start)
        {
            System.Console.WriteLine("{0} ({1:0.000} s)", message, (System.DateTime.Now - start).TotalSeconds);
        }
    }
}
