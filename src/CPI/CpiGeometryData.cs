/*
 * Plain data holder for a geometry payload: its bytes, unit of measure, compression and sign
 * flags, and a stored size.
 */
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.CPI
{
	public class CpiGeometryData : ICpiGeometryData
	{
		public string UnitOfMeasure { get; set;}
		public bool IsCompressed { get; set;}
		public int XMLDataOriginSize { get; set;}
		public bool IsNegative { get; set;}
		public byte[] XMLData { get; set; }
	}
}
