using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Activity section: schedules, activities, currencies and activity-to-QTO links.
    /// </summary>
    public class CpiActivitySection : CpiSection, ICpiActivitySection
    {
        private readonly List<ISchedule> _schedules = new List<ISchedule>();
        private readonly List<IActivity> _activities = new List<IActivity>();
        private readonly List<ICurrency> _currencies = new List<ICurrency>();
        private readonly List<IAct2Qto> _act2Qtos = new List<IAct2Qto>();

        /// <summary>Adds a schedule.</summary>
        public void AddSchedule(ISchedule schedule)
        {
            _schedules.Add(schedule);
        }

        /// <summary>Schedules.</summary>
        public IEnumerable<ISchedule> Schedules
        {
            get { return _schedules; }
        }

        /// <summary>Adds an activity held outside a schedule.</summary>
        public void AddActivity(IActivity activity)
        {
            _activities.Add(activity);
        }

        /// <summary>Activities held outside a schedule.</summary>
        public IEnumerable<IActivity> Activities
        {
            get { return _activities; }
        }

        /// <summary>Adds a currency.</summary>
        public void AddCurrency(ICurrency currency)
        {
            _currencies.Add(currency);
        }

        /// <summary>Currencies.</summary>
        public IEnumerable<ICurrency> Currencies
        {
            get { return _currencies; }
        }

        /// <summary>Base currency, or null.</summary>
        public IBaseCurrency BaseCurrency { get; set; }

        /// <summary>Adds an activity-to-QTO link.</summary>
        public void AddAct2Qto(IAct2Qto act2Qto)
        {
            _act2Qtos.Add(act2Qto);
        }

        /// <summary>Activity-to-QTO links.</summary>
        public IEnumerable<IAct2Qto> Act2Qtos
        {
            get { return _act2Qtos; }
        }

        /// <summary>True when no record of any kind is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && BaseCurrency == null && AllEmpty(_schedules, _activities, _currencies, _act2Qtos);
        }
    }
}
