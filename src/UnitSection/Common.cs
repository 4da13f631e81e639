/*
 * Internal class whose only member is an empty default constructor.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.UnitSection
{
	class Common
	{
		public Common()
		{
		}
	}
}
