/*
 * Holds one face of a 3D object as two sets, loose triangles and polygons, and notifies the owning
 * Object3D, when set, after each change so it can rebuild its cached lists of all triangles and
 * polygons. Callers build a face through the Add, Remove and DeepRemove methods, or replace its
 * contents with CopyFrom. CheckFaceShape derives a shape from the normals but does not store it in
 * Shape. HasOpenPolygonsOrChains reports whether any polygon is a chain or is not closed.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.Util.VMP;
using QuariNex.Components.Util.Geometry3D;
using IPolygon = QuariNex.Components.CPI.IPolygon;
#endregion

namespace QuariNex.Components.Model.Geometry3D
{
	[Serializable]
	public class Face : IFace
	{
		#region Constructors

		public Face() {}

		public Face(EFaceShape shape) {
			this.Shape = shape;
		}

		#endregion

		#region Public

		#region Public Properties

		public Object3D Object3D {
			get { return _object3D; }
			set { _object3D = value; }
		}

		public EFaceShape Shape { get; set; }

		/// <summary>
		/// Only the two sets are checked; Shape is ignored, so a face marked Plane with no elements
		/// still counts as empty.
		/// </summary>
		public bool IsEmpty()
		{
			if (_triangles.Count > 0) return false;
			if (_polygons.Count > 0) return false;
			return true;
		}

		/// <summary>
		/// This is a lazy view over the live set, so calling Add or Remove while enumerating it
		/// throws.
		/// </summary>
		public IEnumerable<ITriangle> Triangles {
			get { return _triangles.Cast<ITriangle>(); }
		}

		public IEnumerable<Triangle> TriangleList {
			get { return _triangles; }
		}

		[Obsolete("This property is obsolete; Use property TrianglesCount instead!!")]
		public int CountTriangles {
			get { return _triangles.Count; }
		}

		public int TrianglesCount {
			get { return _triangles.Count; }
		}

		public IEnumerable<IPolygon> Polygons {
			get { return _polygons.Cast<IPolygon>(); }
		}

		public IEnumerable<Polygon> PolygonList {
			get { return _polygons; }
		}

		[Obsolete("This property is obsolete; Use property PolygonsCount instead!!")]
		public int CountPolygons {
			get { return _polygons.Count; }
		}

		public int PolygonsCount {
			get { return _polygons.Count; }
		}

		#endregion

		#region Methods
		
		public void Add(ITriangle t)
		{
			var tt = t as Triangle;

			if (!_triangles.Contains(tt))
				_triangles.Add(tt);

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();
			}
		}

		/// <summary>
		/// Polygon changes reset both cached lists of the owner, while triangle changes reset only
		/// the triangle list.
		/// </summary>
		public void Add(IPolygon p)
		{
			var pp = p as Polygon;

			if (!_polygons.Contains(pp)) {
				_polygons.Add(pp);
			}

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();
				Object3D.ResetAllPolygonsList();
			}
		}

		public void Remove(IPolygon p)
		{
			var pp = p as Polygon;

			_polygons.Remove(pp);

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();
				Object3D.ResetAllPolygonsList();
			}
		}

		public void Remove(ITriangle tri)
		{
			var xTri = tri as Triangle;

			_triangles.Remove(xTri);

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();
			}
		}

		/// <summary>
		/// Finds the first polygon whose tessellation holds the triangle, moves all of that
		/// polygon's triangles into the loose set, optionally drops the polygon, then removes the
		/// given triangle.
		/// </summary>
		public void DeepRemove(ITriangle t, Boolean removePolygon)
		{
			var tri = t as Triangle;

			Boolean found = false;
			Polygon foundPolygon = null;
			foreach (Polygon p in _polygons) {
				if (p.TessellationAsList.Contains(tri)) {
					found = true;
					foundPolygon = p;
					break;
				}
			}

			if (found) {
				foreach (Triangle t2 in foundPolygon.TessellationAsList) {
					_triangles.Add(t2);
				}

				if (removePolygon)
					_polygons.Remove(foundPolygon);
			}

			// This must come after the tessellation is copied in, or the triangle just removed
			// would be added back.
			_triangles.Remove(tri);

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();

				if (removePolygon)
					Object3D.ResetAllPolygonsList();
			}
		}

		public void AddPolygonOrTriangle(QuariNex.Components.Util.Geometry3D.IPolygon p)
		{
			if (p is Polygon) {
				var pp = p as Polygon;

				_polygons.Add(pp);

				if (Object3D != null) {
					Object3D.ResetAllTrianglesList();
					Object3D.ResetAllPolygonsList();
				}
			}
			else if (p is Triangle) {
				var tt = p as Triangle;

				_triangles.Add(tt);

				if (Object3D != null) {
					Object3D.ResetAllTrianglesList();
				}
			}
		}

		public void RemovePolygonOrTriangle(QuariNex.Components.Util.Geometry3D.IPolygon p)
		{
			if (p is Polygon) {
				var pp = p as Polygon;

				_polygons.Remove(pp);

				if (Object3D != null) {
					Object3D.ResetAllTrianglesList();
					Object3D.ResetAllPolygonsList();
				}
			}

			if (p is Triangle) {
				var tt = p as Triangle;

				_triangles.Remove(tt);

				if (Object3D != null) {
					Object3D.ResetAllTrianglesList();
				}
			}
		}

		public void Clear()
		{
			_triangles.Clear();

			// Each polygon is emptied, not just dropped, so a polygon still referenced elsewhere
			// ends up empty too.
			foreach (Polygon p in _polygons) {
				p.Clear();
			}
			_polygons.Clear();

			if (Object3D != null) {
				Object3D.ResetAllTrianglesList();
				Object3D.ResetAllPolygonsList();
			}

			this.Shape = EFaceShape.Undef;
		}

		public Boolean HasOpenPolygonsOrChains()
		{
			foreach (Polygon p in Polygons) {
				if (p.Type == EPolylineType.Chain) {
					return true;
				}
				else {
					// A non-chain polygon whose first and last points differ under != counts as
					// open.
					if (p.GetPoint(0) != p.GetPoint(p.Length - 1)) {
						return true;
					}
				}
			}

			return false;
		}

		public void CopyFrom(IFace face)
		{
			this.Clear();

			var rhs = face as Face;

			foreach (var t in rhs._triangles) {
				var tt = new Triangle(t);
				this.Add(tt);
			}

			foreach (var p in rhs._polygons) {
				var pp = new Polygon(p, true);
				this.Add(pp);
			}

			// Shape is copied last because Clear above reset it to Undef and Add leaves it
			// unchanged.
			this.Shape = rhs.Shape;
		}

		public EFaceShape CheckFaceShape()
		{
			if (_polygons.Count == 0 && _triangles.Count == 0) {
				return EFaceShape.Undef;
			}
			else if (_polygons.Count + _triangles.Count == 1) {
				return EFaceShape.Plane;
			}
			else {
				// This threshold is about 0.99939: normals 1° apart give about 0.99985 and stay
				// Plane, while 3° gives about 0.99863 and the face is Curved.
				Double cosMaxAngle = Math.Cos(2 * Math.PI / 180);
				Vector3 normal = null;
				bool isFirst = true;

				// The reference normal comes from the first polygon, or the first triangle if
				// there are no polygons; Math.Abs lets opposite normals count as parallel.
				foreach (var p in _polygons) {
					if (isFirst) {
						normal = p.CalcNormal();
					}
					else {
						if (Math.Abs(normal.DotProduct(p.CalcNormal())) < cosMaxAngle) {
							return EFaceShape.Curved;
						}
					}
					isFirst = false;
				}

				foreach (var t in _triangles) {
					if (isFirst) {
						normal = t.CalcNormal();
					}
					else {
						if (Math.Abs(normal.DotProduct(t.CalcNormal())) < cosMaxAngle) {
							return EFaceShape.Curved;
						}
					}
					isFirst = false;
				}

				return EFaceShape.Plane;
			}
		}
		#endregion
		#endregion

		#region Protected

		protected HashSet<Triangle> _triangles = new HashSet<Triangle>();
		protected HashSet<Polygon> _polygons = new HashSet<Polygon>();

		#endregion

		#region Private

		/// <summary>
		/// After deserialization this is null, so no owner is notified until Object3D is set again.
		/// </summary>
		[NonSerialized]
		private Object3D _object3D;

		#endregion
	}
}
