#region Using directives

using System;

using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;

#endregion

namespace QuariNex.Components.Model.MPM
{
	/// <summary>
	/// Группа даты-времени
	/// </summary>
    public class DateTimeGroup : IDateTimeGroup
	{
        #region Fields
        #region Interface fields

        /// <summary>
        /// Поле хранения значения свойства <see cref="Date" />
        /// </summary>
		private DateTime? _Date;

        /// <summary>
        /// Поле хранения значения свойства <see cref="Time" />
        /// </summary>
		private DateTime? _Time;

        #region IDateTimeGroup

        /// <summary>
		/// Дата начала работ по текущему описанию
		/// </summary>
		public DateTime? Date
		{
			// Either part may be null independently of the other; no check ties the date to the
			// time.
			get { return _Date; }
			set { _Date = value; }
		}

        /// <summary>
		/// Время начала работ по текущему описанию
		/// </summary>
		public DateTime? Time
		{
			get { return _Time; }
			set { _Time = value; }
		}

        #endregion IDateTimeGroup

        #region Service methods
        /// <summary>
        /// Копирует данные переданного объекта типа IDateTimeGroup
        /// </summary>
        /// <param name="dtg">Исходный объект</param>
        public void CopyFrom(IDateTimeGroup dtg)
        {
            // Date and time are stored separately and copied as they are, including null, so a
            // partial group stays partial; a null source argument throws.
            _Date = dtg.Date;
            _Time = dtg.Time;
        }
        #endregion Service methods

        #endregion Interface fields
        #endregion Fields

        #region Constructor & Destructor

        /// <summary>
        /// Конструктор <see cref="DateTimeGroup" />
        /// </summary>
        public DateTimeGroup()
        { }

        #endregion Constructor & Destructor
	}
}
