using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiActivitySection.
    /// </summary>
    public interface ICpiActivitySection : ICpiSection
    {
        /// <summary>Adds a schedule.</summary>
        void AddSchedule(ISchedule schedule);
        /// <summary>Schedules.</summary>
        IEnumerable<ISchedule> Schedules { get; }
        /// <summary>Adds an activity held outside a schedule.</summary>
        void AddActivity(IActivity activity);
        /// <summary>Activities held outside a schedule.</summary>
        IEnumerable<IActivity> Activities { get; }
        /// <summary>Adds a currency.</summary>
        void AddCurrency(ICurrency currency);
        /// <summary>Currencies.</summary>
        IEnumerable<ICurrency> Currencies { get; }
        /// <summary>Base currency, or null.</summary>
        IBaseCurrency BaseCurrency { get; set; }
        /// <summary>Adds an activity-to-QTO link.</summary>
        void AddAct2Qto(IAct2Qto act2Qto);
        /// <summary>Activity-to-QTO links.</summary>
        IEnumerable<IAct2Qto> Act2Qtos { get; }
    }
}
