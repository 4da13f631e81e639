using System.Collections;
using System.Collections.Generic;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Geometry2D
{
	/// <summary>
	/// A plain holder for input data; both collections start empty and are filled by the caller.
	/// </summary>
	public class DelaunayInput
	{
		/// <summary>
		/// map with all vertices which must connected to each other by new edges produced via triangulation
		/// encoded/decoded to 32-bit integer for performance reasons
		/// </summary>
		public Hashtable vertices = new Hashtable();
		/// <summary>
		/// list of all edges which must be exists in the produced triangle model
		/// </summary>
		public List<Edge> edges = new List<Edge>();
	}
}
