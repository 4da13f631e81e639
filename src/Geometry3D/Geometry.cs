using System.Collections.Generic;
using System.Runtime.Serialization;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.Geometry3D
{
	// Class holding Application wide geometric datastructures
	public class Geometry
	{

		/// <summary>
		/// eps and prec go straight to the vertex octree; the unit is only stored.
		/// </summary>
		public Geometry(QuariNex.Components.Util.EUnit unit, double eps, int prec)
		{
			_unit = unit;
			_vertices = new Octree(eps, prec);
		}

		// accessors

		// Use lazy evaluation here to minimize memory usage:
		// Applications like ConverterGWK parse information sequentially anyhow, are able
		// to flush their data and therefore do not need to hold all of it in memory all the time
		protected HashSet<Triangle> _triangles;
		public HashSet<Triangle> Triangles
		{
			get
			{
				if (_triangles == null)
				{
					_triangles = new HashSet<Triangle>();
				}
				return _triangles;
			}
		}

		protected List<Polygon> _polygons;
		public List<Polygon> Polygons
		{
			get
			{
				if (_polygons == null)
				{
					_polygons = new List<Polygon>();
				}
				return _polygons;
			}
		}

		protected List<Solid> _solids;
		public List<Solid> Solids
		{
			get
			{
				if (_solids == null)
				{
					_solids = new List<Solid>();
				}
				return _solids;
			}
		}

		protected List<Face> _faces;
		public List<Face> Faces
		{
			get
			{
				if (_faces == null)
				{
					_faces = new List<Face>();
				}
				return _faces;
			}
		}

		protected EUnit _unit;
		public EUnit Unit
		{
			get { return _unit; }
		}

		protected Octree _vertices;
		public Octree Vertices
		{
			get { return _vertices; }
		}


		// methods

		public void Clear()
		{
			if (_triangles != null)
			{
				_triangles.Clear();
			}
			if (_polygons != null)
			{
				foreach (Polygon p in _polygons)
				{
					p.Clear();
				}
				_polygons.Clear();
			}
			if (_faces != null)
			{
				foreach (Face f in _faces)
				{
					f.Clear();
				}
				_faces.Clear();
			}
			if (_solids != null)
			{
				foreach (Solid s in _solids)
				{
					s.Clear();
				}
				_solids.Clear();
			}

			_vertices.Clear();
		}

		// can be called by derived classes before all data has been collected completely
		public void ClearVertices(QuariNex.Components.Util.EUnit unit, double eps, int prec)
		{
			_unit = unit;
			_vertices = new Octree(eps, prec);
		}

		// Calling this makes sense only if the _vertices container has been created new after a call to ClearVertices()
		public void ReAssignParent(Object3D parent)
		{
			foreach (Triangle t in Triangles)
			{
				t.Object3D = parent;
			}
			foreach (Polygon poly in Polygons)
			{
				poly.Object3D = parent;
			}
			foreach (Face face in Faces)
			{
				foreach (Polygon poly in face.PolygonList)
				{
					poly.Object3D = parent;
				}
				foreach (Triangle t in face.TriangleList)
				{
					t.Object3D = parent;
				}
				face.Object3D = parent;
			}

			foreach (Solid solid in Solids)
			{
				foreach (Face face in solid.FaceList)
				{
					foreach (Polygon poly in face.PolygonList)
					{
						poly.Object3D = parent;
					}
					foreach (Triangle t in face.TriangleList)
					{
						t.Object3D = parent;
					}
					face.Object3D = parent;
				}
				solid.Object3D = parent;
			}
		}

		/// <summary>
		/// Reads keys Unit, Vertices, Triangles, Polygons, Faces and Solids; a key that is absent
		/// makes GetValue throw.
		/// </summary>
		public void Init(Object3D parent, SerializationInfo info, StreamingContext context)
		{
			_unit = (EUnit)info.GetValue("Unit", typeof(EUnit));
			_vertices = info.GetValue("Vertices", typeof(Octree)) as Octree;
			_triangles = info.GetValue("Triangles", typeof(HashSet<Triangle>)) as HashSet<Triangle>;
			_polygons = info.GetValue("Polygons", typeof(List<Polygon>)) as List<Polygon>;
			_faces = info.GetValue("Faces", typeof(List<Face>)) as List<Face>;
			_solids = info.GetValue("Solids", typeof(List<Solid>)) as List<Solid>;
		}
	}
}
