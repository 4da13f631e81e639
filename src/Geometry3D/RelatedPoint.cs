/*
 * Pairs a 3D point, built from an existing Point, with one caller-supplied object that can be read
 * back but not replaced.
 */
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.Geometry3D
{
	public class RelatedPoint<T> : Point where T:class
	{
		#region member fields
		private  T _relatedData = null;
		#endregion

		#region constructors
		public RelatedPoint( Point point, T obj )
			: base( point )
		{
			_relatedData = obj;
		}

		#endregion


		public T RelatedData
		{
			get { return _relatedData; }
		}

	}
}
