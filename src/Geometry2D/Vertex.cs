/*
 * Wraps a 2D point from the utility geometry library as a model vertex. Every constructor creates
 * a MetaObject tied to this instance, and the id constructor also passes the id to it. The integer
 * indexer and the explicit IVector2D X and Y members all read and write the inherited X and Y. All
 * three ways of access therefore share one pair of coordinates.
 */
using System;
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.CPI;
using QuariNex.Components.Localization;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.ModelBase;

namespace QuariNex.Components.Model.Geometry2D
{
    /// <summary>
    /// A 2D-vertex
    /// </summary>
    public class Vertex : QuariNex.Components.Util.Geometry2D.Point, QuariNex.Components.CPI.IVertex2D, QuariNex.Components.Model.ModelBase.IObject
    {

        private MetaObject _metaObj;

        /// <summary>
        /// Graphical representation
        /// </summary>
        public MetaObject MetaObject
        {
            get
            {
                return _metaObj;
            }
        }

		public Vertex() : base(0, 0) { _metaObj = new MetaObject(this); }
		public Vertex(double x, double y) : base(x, y) { _metaObj = new MetaObject(this); }
		public Vertex(Vertex v) : base(v) { _metaObj = new MetaObject(this); }
		/// <summary>
		/// Only this overload gives the MetaObject an id; the others create it with the instance
		/// alone.
		/// </summary>
		public Vertex(string id, double x, double y) : base(x, y) { _metaObj = new MetaObject(this, id); }

		int _grad;
		/// <summary>
		/// Valence of the vertex as required by Delaunay Tesslation
		/// </summary>
		public int grad
		{
			get { return _grad; }
			set { _grad = value; }
		}

		bool _used;
		/// <summary>
		/// Used in a tesselation?
		/// </summary>
		public bool used
		{
			get { return _used; }
			set { _used = value; }
		}

		/// <summary>
		/// x = 0, y = 1
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case (0): return X;
					case (1): return Y;
					// Any index other than 0 or 1, including negatives, throws
					// ApplicationException.
					default: throw new ApplicationException("index out of ring");
				}
			}
			set
			{
				switch (index)
				{
					case (0): X = value; break;
					case (1): Y = value; break;
					default: throw new ApplicationException("index out of ring");
				}
			}
		}

		#region IVector2D Members

		/// <summary>
		/// This is an explicit implementation, reached only through an IVector2D reference, and it
		/// forwards to the base coordinate.
		/// </summary>
		double QuariNex.Components.CPI.IVector2D.X
		{
			get
			{
				return base.X;
			}
			set
			{
				base.X = value;
			}
		}

		double QuariNex.Components.CPI.IVector2D.Y
		{
			get
			{
				return base.Y;
			}
			set
			{
				base.Y = value;
			}
		}

		#endregion
	}

}
