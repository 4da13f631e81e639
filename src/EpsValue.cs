/*
 * Holds a double value with a unit, starting at 0 and the core base unit; Unit converts between
 * the enum and text on every access.
 */
using QuariNex.Components.Util;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model
{
	public class EpsValue : QuariNex.Components.CPI.IEpsValue
	{
		double _value = 0;
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		EUnit _unit = Core.BaseUnit;
		public virtual string Unit
		{
			get
			{
				return QuariNex.Components.Util.Unit.ToString(_unit);
			}
			set
			{
				_unit = QuariNex.Components.Util.Unit.ToUnit(value);
			}
		}

	}
}
