using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Schedule.
    /// </summary>
    public interface ISchedule
    {
        /// <summary>Activities.</summary>
        IEnumerable<IActivity> Activities { get; set; }
    }
}
