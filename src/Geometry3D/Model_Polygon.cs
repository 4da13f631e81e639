/*
 * Models a 3D polyline or polygon: the base class holds the points, and this class adds a triangle
 * tessellation, texture coordinates per vertex and a link to the owning Object3D. Tessellation
 * runs from UpdateTessellation through the public static TessellatePolygonWithHoles. That method
 * takes a shift and a scale from the polygon with the smallest non-zero extent and a rotation from
 * the first polygon. It projects each distinct 3D point to a 2D vertex kept in two dictionaries. A
 * Delaunay mesh is built from those vertices and the ring edges, and its triangles are mapped back
 * onto the original 3D point objects. The copy methods either duplicate vertices (keeping shared
 * ones shared) or reuse them, and CalculateBoundingPolygons recovers boundary rings from a
 * triangle set. Surface only changes how tessellation corners are copied.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;
using QuariNex.Components.Model.Geometry2D;

namespace QuariNex.Components.Model.Geometry3D
{
	[Serializable]
	public class Polygon : QuariNex.Components.Util.Geometry3D.Polygon, QuariNex.Components.CPI.IPolygon, QuariNex.Components.Util.Geometry3D.IPolygon
	{
		/// <summary>
		/// Not serialized, so this is null after deserialization, and the ResetAllTrianglesList
		/// calls below are skipped until it is set again.
		/// </summary>
		[NonSerialized]
		private Object3D _object3D;

		/// <summary>
		/// Initialized at declaration so constructors and Clear can use it before anything else
		/// runs; protected so Surface.CopyFrom can fill it directly.
		/// </summary>
		protected List<Triangle> _tessellation = new List<Triangle>();

		#region construction/destruction

		public Polygon()
		{
			TextureCoords = null;
			Object3D = null;
			Type = EPolylineType.Point;
		}

		/// <summary>
		/// Vertices become new objects; a vertex used at several positions, such as a ring's
		/// closing point, stays one shared copy.
		/// </summary>
		public Polygon(Polygon p, bool copyTessellation)
		{
			TextureCoords = null;
			Object3D = null;
			// Make deep copy of Polygon and Surface
			CopyFrom(p, copyTessellation);
		}

		public Polygon(EPolylineType type)
		{
			TextureCoords = null;
			Object3D = null;
			Type = type;
		}

		#endregion

		#region polytype methods

		/// <summary>
		/// Checks run in order and the first match wins: 0 or 1 points give Point, 2 points or an
		/// open chain give LineSegment, and a closed ring that is planar within Eps.Point gives
		/// Polygon. A closed ring that is not planar falls back to LineSegment. For example, the
		/// closed ring A,B,C,A has 4 points, lies in one plane and gives Polygon.
		/// </summary>
		public EPolylineType CalculatePolylineType()
		{
			if (PointsCount <= 1)
			{
				return EPolylineType.Point;
			}
			if(PointsCount == 2)
			{
				return EPolylineType.LineSegment;
			}
			if(IsClosed() == false)
			{
				return EPolylineType.LineSegment;
			}
			if(IsPlanar(Eps.Point))
			{
				return EPolylineType.Polygon;
			}
			return EPolylineType.LineSegment;
		}
		#endregion

		#region triangulation and line<->polygon conversions

		public void UpdateTessellation()
		{
			UpdateTessellation(null);
		}

		/// <summary>
		/// Needs a closed ring of at least 4 points, i.e. a triangle plus its repeated first point.
		/// Only LineSegment is skipped, so the default Point type is tessellated too. If the
		/// generator fails, the tessellation is replaced by an empty list and the message goes to
		/// errorList when it is non-null.
		/// </summary>
		public void UpdateTessellation(List<string> errorList)
		{
			if (!IsClosed())
			{
				return;
			}
			if (PointsCount < 4)
			{
				return;
			}
			//normalize list of points into surface coord system and retransform back into real system

			if (Type != EPolylineType.LineSegment)
			{
				List<Polygon> pPolygons = new List<Polygon> { this };
				List<Triangle> triangles = TessellatePolygonWithHoles(pPolygons, errorList);				
				_tessellation.Clear();
				_tessellation.AddRange(triangles);
			}
		}

		/// <summary>
		/// Errors land in a local list the caller never sees, so a failure shows only as an empty
		/// result.
		/// </summary>
		public static List<Triangle> TessellatePolygonWithHoles(List<Polygon> polygonList)
		{
			List<string> errorList = new List<string>();
			return TessellatePolygonWithHoles(polygonList, errorList);
		}

		#endregion
		#region vertex type methods

		//! find vertex in polygon; returns null if none found 
		public Vertex FindVertex(Vertex v,double eps)
		{
			// Linear scan that returns the first point within a distance strictly below eps; for a
			// closed ring, index 0 is found before its repeat at the end.
			for(int p=0;p<PointsCount;p++)
			{
				Vertex tmp=GetPoint(p) as Vertex;
				if(tmp.Distance(v)<eps)
				{
					return tmp;
				}
			}
			return null;
		}

		#endregion
		#region indexers

		/// <summary>
		/// Both accessors reject indices outside 0..PointsCount-1 with IndexOutOfRangeException;
		/// the getter returns null for a point that is not a Vertex.
		/// </summary>
		public Vertex this[int index]
		{
			get
			{
				if (index >= 0 && index < PointsCount)
				{
					return GetPoint(index) as Vertex;
				}
				throw new IndexOutOfRangeException();
			}
			set
			{
				if (index >= 0 && index < PointsCount)
				{
					SetPoint(index,value);
					return;
				}
				throw new IndexOutOfRangeException();
			}
		}

		#endregion

		/// <summary>
		/// Returns the first failing check. An empty tessellation makes the triangle set empty, so
		/// any valid ring reports PointCountsDiffer. Both sets collapse duplicates, so the ring
		/// A,B,C,A tessellated as the single triangle ABC compares 3 points with 3.
		/// </summary>
		public EPolygonConsistency DoConsistencyCheck(double epsTessellation)
		{
			if(Type == EPolylineType.LineSegment)
			{
				return EPolygonConsistency.Chain;
			}
			
			int nCount = PointsCount;
			if(nCount < 3)
			{
				return EPolygonConsistency.Degenerated;
			}
			if(GetPoint(0) != GetPoint(nCount-1))
			{
				return EPolygonConsistency.Open;
			}
			// Compare Points in the List with Points of triangles (reference!!)
			HashSet<QuariNex.Components.Util.Geometry3D.Point> lbPolyPoints = new HashSet<QuariNex.Components.Util.Geometry3D.Point>(Points);
			HashSet<QuariNex.Components.Util.Geometry3D.Point> lbTrianglePoints = new HashSet<QuariNex.Components.Util.Geometry3D.Point>();
            foreach (Triangle triangle in Tessellation)
            {
                for (int i = 0; i < 3; i++)
                {
                    lbTrianglePoints.Add(triangle.GetPoint(i));
                }
			}
			if(lbPolyPoints.Count != lbTrianglePoints.Count)
			{
				return EPolygonConsistency.PointCountsDiffer;
			}
			if (!lbPolyPoints.SetEquals(lbTrianglePoints))
			{
				return EPolygonConsistency.CoordinatesDiffer;
			}
			if (!IsPlanar(Eps.Point))
			{
				return EPolygonConsistency.NotPlanar;
			}
			return EPolygonConsistency.Ok;
		}

		/// <summary>
		/// Swapping corners 1 and 2 flips each triangle's winding so that it matches the reversed
		/// ring orientation.
		/// </summary>
		public override void ReversePoints()
		{
			base.ReversePoints();
			foreach (Triangle triangle in _tessellation)
			{
				triangle.SwapPoints(1, 2);
			}
		}
      
		// Set all points of p into polygon... 
		public virtual void CopyFrom(Polygon p, bool copyTessellation)
		{
			// Also drops this polygon's texture coordinates and triangles before refilling.
			Clear();
			// First copy the Vertices so that the multiply used are copied only once
			Dictionary<Vertex, Vertex> vertexMap = new Dictionary<Vertex, Vertex>();
			// Maps each distinct source vertex to one new copy, so the ring A,B,C,A becomes
			// A',B',C',A' with the same A' object at both ends.
			for (int i = 0; i < p.VertexCount;i++)
			{
				Vertex vFrom = p[i];
				if (!vertexMap.ContainsKey(vFrom))
				{
					// No Copy available
					Vertex vTo = new Vertex(vFrom.X, vFrom.Y, vFrom.Z);
					vertexMap.Add(vFrom, vTo);
					// Append the vertex companion to the list
					AppendVertex(vTo);
				}
				else
				{
					AppendVertex(vertexMap[vFrom]);
				}
			}

			// Hole Triangles Liste kopieren
			if (copyTessellation)
			{
				// Each triangle corner must be one of p's vertices, or the vertexMap indexer
				// throws KeyNotFoundException; Surface's override keeps unmatched corners instead.
				foreach (Triangle transToCopy in p.TessellationAsList)
				{
					Triangle toTriangle = new Triangle(vertexMap[transToCopy.GetPoint(0) as Vertex], vertexMap[transToCopy.GetPoint(1) as Vertex], vertexMap[transToCopy.GetPoint(2) as Vertex]);
					_tessellation.Add(toTriangle);
				}
			}

			// Hole Texture Coordinates
			CopyTextureCoordinates(p);
			// Object3D is not copied; the copy keeps its own.
			Type = p.Type;
		}

        /// <summary>
        /// Copies all references from the given polygon into this object.
        /// </summary>
        /// <param name="p">The Polygon to copy the references from.</param>
        public void CopyReferencesFrom(Polygon p, bool copyTessellation)
        {
            // The vertex objects end up shared with p, so moving a vertex in either polygon moves
            // it in both. The triangles are new objects over those same vertices.
            Clear();

            List<IVertex> vertices = p.VerticesToList;
            foreach (Vertex v in vertices)
            {
                this.AppendVertex(v); // copies the reference
            }

            // Copy Tessellation
            if (copyTessellation)
            {
                foreach (Triangle transToCopy in p.TessellationAsList)
                {
                    Triangle toTriangle = new Triangle(transToCopy.GetPoint(0) as Vertex, 
                        transToCopy.GetPoint(1) as Vertex,
                        transToCopy.GetPoint(2) as Vertex);
                    _tessellation.Add(toTriangle);
                }
            }

            // The coordinates are keyed by p's own vertex objects here, because this polygon now
            // holds them.
            CopyTextureCoordinates(p);
            Type = p.Type;
        }

		/// <summary>
		/// Creates new TextureCoordinates objects, so later U/V edits do not affect p. This polygon
		/// must already have p's vertex count and order, or this[pCnt] throws; if p has none,
		/// TextureCoords ends up null.
		/// </summary>
		protected void CopyTextureCoordinates(Polygon p)
		{
			TextureCoords = null;
			if (p.TextureCoords != null)
			{
				TextureCoords=new Dictionary<IVertex, TextureCoordinates>();
				// Each of p's vertices that has texture coordinates passes them to this polygon's
				// vertex at the same position, which is its copy (or p's vertex itself).
				for (int pCnt = 0; pCnt < p.VertexCount; pCnt++)
				{
					TextureCoordinates c;
					if (!p.TextureCoords.TryGetValue(p[pCnt], out c))
					{
						continue;
					}
					TextureCoordinates coords = new TextureCoordinates();
					coords.U = c.U;
					coords.V = c.V;
					// A closed ring repeats its first vertex, so that key is set twice.
					TextureCoords[this[pCnt]] = coords;
				}
			}
		}

		/// <summary>
		/// The shift and scale come from the polygon with the smallest extent, while the rotation
		/// comes from polygonList[0]. Multiplying the scale into the matrix makes one transform
		/// both rotate into the plane and enlarge to the working range.
		/// </summary>
		private static void GetMatrixForSizeNormalisation(List<Polygon> polygonList, out AMatrix rotationMatrix, out Vector3 vectorShift)
		{
			Polygon nextPolygon = FindOutMinPolygon(polygonList);
			double scale;
			CalculateSizeNormalisationValues(nextPolygon, out scale, out vectorShift);

			rotationMatrix = polygonList[0].CalculateMatrix();
			((QuariNex.Components.Util.VMP.Matrix)rotationMatrix).Multiply(scale);
		}

		/// <summary>
		/// Vertices are numbered from 0 in key enumeration order. Every consecutive point pair of
		/// every ring becomes an edge named "1", "2" and so on, counting across all polygons, so
		/// outer and inner rings enter the input alike.
		/// </summary>
		private static List<Triangle> TessellatePolygonWithHoles(List<Polygon> polygonList,Dictionary<QuariNex.Components.Util.Geometry2D.Point, QuariNex.Components.Util.Geometry3D.Point> dic2DTo3D,Dictionary<QuariNex.Components.Util.Geometry3D.Point, QuariNex.Components.Util.Geometry2D.Point> dic3DTo2D,List<string> errorList)
		{
			DelaunayInput input = new DelaunayInput();
			int pCnt = 0;
			foreach(QuariNex.Components.Util.Geometry2D.Point p in dic2DTo3D.Keys)
			{
				QuariNex.Components.Model.Geometry2D.Vertex v = p as QuariNex.Components.Model.Geometry2D.Vertex;
				input.vertices.Add(pCnt++,v);
			}
	
			pCnt = 0;
			foreach (Polygon polygon in polygonList)
			{
				for (int j = 0; j < polygon.PointsCount-1; j++)
				{
					QuariNex.Components.Util.Geometry2D.Point pOneOfPoly = dic3DTo2D[polygon.GetPoint(j)];
					QuariNex.Components.Model.Geometry2D.Vertex vA = pOneOfPoly as QuariNex.Components.Model.Geometry2D.Vertex;
					QuariNex.Components.Util.Geometry2D.Point pNextToPoly = dic3DTo2D[polygon.GetPoint(j + 1)];
					QuariNex.Components.Model.Geometry2D.Vertex vB = pNextToPoly as QuariNex.Components.Model.Geometry2D.Vertex;
					Edge edge = new Edge((++pCnt).ToString(), vA, vB);
					input.edges.Add(edge);
				}
			}

			DelaunayMeshGenerator generator = new DelaunayMeshGenerator();
			string errorDesc;
			Mesh m2 = generator.Generate("TessellatePolygon", input, out errorDesc);
			List<Triangle> listTriangles = new List<Triangle>();

            // Triangles are used only when no error text came back; otherwise the result stays
            // empty.
            if (string.IsNullOrEmpty(errorDesc))
			{
                foreach (QuariNex.Components.Model.Geometry2D.Triangle bufferTriangle in m2.triangles)
				{
					Triangle polygonTriangle = TransformTriangle(bufferTriangle, dic2DTo3D);
					listTriangles.Add(polygonTriangle);
				}
			}
			else if (errorList != null)
			{
				errorList.Add(errorDesc);
			}
			generator.Progress = null;
			return listTriangles;
		}

		/// <summary>
		/// For extents X=0.5, Y=2 and Z=40, the per-axis factors are 1000, 100 and 10, and the
		/// maximum of 1000 is taken, so the smallest non-zero extent drives the scale. The shift
		/// moves the box's minimum corner to the origin.
		/// </summary>
		private static void CalculateSizeNormalisationValues(Polygon poly, out double scale, out Vector3 vectorShift)
		{
			Util.Geometry3D.BoundingBox bb = new Util.Geometry3D.BoundingBox();
			foreach (QuariNex.Components.Util.Geometry3D.Point p in poly.Points)
			{
				bb.Add(p);
			}
			// normalize data: 
			double fScaleX = CalculateSizeNormalisationScale(bb.maxX - bb.minX);
			double fScaleY = CalculateSizeNormalisationScale(bb.maxY - bb.minY);
			double fScaleZ = CalculateSizeNormalisationScale(bb.maxZ - bb.minZ);
			scale = Math.Max(Math.Max(fScaleX, fScaleY), fScaleZ);
			vectorShift = new Vector3(-bb.minX, -bb.minY, -bb.minZ);
		}

		/// <summary>
		/// Picks the polygon with the smallest extent above Eps.Point on any axis; with the strict
		/// comparison, the earliest polygon wins a tie. A single polygon is returned unchecked, an
		/// empty list gives null, and so does a list where no polygon has an extent above
		/// Eps.Point.
		/// </summary>
		private static Polygon FindOutMinPolygon(List<Polygon> listPolygons)
		{
			if (listPolygons.Count == 1)
			{
				return listPolygons[0];
			}
			if(listPolygons.Count==0)
			{
				return null;
			}
			Polygon nextPolygon = null;
			double minDist = double.MaxValue;
			Util.Geometry3D.BoundingBox bb = new Util.Geometry3D.BoundingBox();
			foreach (Polygon poly in listPolygons)
			{
				// Resets the shared box so each polygon is measured alone.
				bb.Init();
				foreach (QuariNex.Components.Util.Geometry3D.Point p in poly.Points)
				{
					bb.Add(p);
				}
				double dX = bb.maxX - bb.minX;
				double dY = bb.maxY - bb.minY;
				double dZ = bb.maxZ - bb.minZ;
				// if dist = 0, polygon only consist of one point
				if (dX > Eps.Point && dX < minDist)
				{
					minDist = dX;
					nextPolygon = poly;
				}
				if (dY > Eps.Point && dY < minDist)
				{
					minDist = dY;
					nextPolygon = poly;
				}
				if (dZ > Eps.Point && dZ < minDist)
				{
					minDist = dZ;
					nextPolygon = poly;
				}
			}
			return nextPolygon;
		}

		/// <summary>
		/// Returns the power of ten that brings |distance| into 100..1000: 0.5 gives 500 with
		/// factor 1000, and 2500 gives 250 with factor 0.1. Extents below Eps.Point return 1, so a
		/// flat axis never enters the multiply loop.
		/// </summary>
		private static double CalculateSizeNormalisationScale(double realDistance)
		{
			double dResultDistance = Math.Abs(realDistance);
			if (dResultDistance < Eps.Point)
				return 1;

			double factor = 1;
			while (dResultDistance < 100)
			{
				dResultDistance *= 10;
				factor *= 10;
			}
			while (dResultDistance > 1000)
			{
				dResultDistance /= 10;
				factor /= 10;
			}
			return factor;
		}

		/// <summary>
		/// Maps each 2D corner back to the original 3D point object, not a copy, so the triangles
		/// share vertices with the polygon. A corner with no dictionary entry becomes null.
		/// </summary>
		private static Triangle TransformTriangle(QuariNex.Components.Model.Geometry2D.Triangle t, Dictionary<QuariNex.Components.Util.Geometry2D.Point, QuariNex.Components.Util.Geometry3D.Point> dictionaryPoint)
		{
			QuariNex.Components.Util.Geometry2D.Point p0At2DSpace = t.GetPoint(0);
			QuariNex.Components.Util.Geometry2D.Point p1At2DSpace = t.GetPoint(1);
			QuariNex.Components.Util.Geometry2D.Point p2At2DSpace = t.GetPoint(2);
			QuariNex.Components.Util.Geometry3D.Point p0At3DSpace, p1At3DSpace, p2At3DSpace;
			dictionaryPoint.TryGetValue(p0At2DSpace, out p0At3DSpace);
			dictionaryPoint.TryGetValue(p1At2DSpace, out p1At3DSpace);
			dictionaryPoint.TryGetValue(p2At2DSpace, out p2At3DSpace);
			return new Triangle(p0At3DSpace as Vertex, p1At3DSpace as Vertex, p2At3DSpace as Vertex);
		}

		/// <summary>
		/// Passes with 0 or 1 triangles; otherwise each triangle's normal must be collinear with
		/// the first triangle's normal.
		/// </summary>
		private bool DoTessellationPlaneCheck()
		{
			Vector3 tempV = null;
			if (TrianglesCount <= 1)
			{
				return true;
			}
			foreach (Triangle t in Tessellation)
			{
				QuariNex.Components.Util.Geometry3D.Plane plane = new QuariNex.Components.Util.Geometry3D.Plane(t.GetPoint(0), t.GetPoint(1), t.GetPoint(2));
				if (tempV == null)
				{
					tempV = plane.N;
				}
				else
				{
					if (!plane.N.IsCollinear(tempV, true))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Edges shared by two triangles run in opposite directions and cancel, leaving the
		/// boundary. For triangles ABC and ACD, C→A cancels A→C, which leaves AB, BC, CD and DA.
		/// Lines are bucketed by the sum of their endpoint hash codes, which is the same for A→B
		/// and B→A; unrelated lines that share a bucket stay side by side. Two triangles that run a
		/// shared edge in the same direction keep both copies.
		/// </summary>
		private static List<Line> CalculateBoundingEdges(IEnumerable<Triangle> triangles)
		{

			Dictionary<long, List<Line>> tempList = new Dictionary<long, List<Line>>();
			List<Line> result = new List<Line>();
			// No Triangles passed in -> return empty list
			if(triangles == null)
			{
				return result;
			}
			foreach (Triangle f in triangles)
			{
				for (int i = 0; i < f.PointsCount; i++)
				{
					Line newLine = new Line(f[i], f[(i + 1) % f.PointsCount]);
					long hash = newLine.PointA.GetHashCode() + newLine.PointB.GetHashCode();
					List<Line> listOfLineWithCollHash;
					tempList.TryGetValue(hash, out listOfLineWithCollHash);
					if (listOfLineWithCollHash == null)
					{
						listOfLineWithCollHash = new List<Line>();
						listOfLineWithCollHash.Add(newLine);
						// Key is the hash of a line which is used be a polygon ->
						// easy access 
						tempList.Add(hash, listOfLineWithCollHash);
					}
					else
					{
						bool lineDeleted = false;
						// Removes every reversed match; j-- compensates for the shifted index
						// after each removal.
						for (int j = 0; j < listOfLineWithCollHash.Count; j++)
						{
							// line already exists in list -> remove coincident
							// line
							if (listOfLineWithCollHash[j].PointA.Equals(newLine.PointB) && listOfLineWithCollHash[j].PointB.Equals(newLine.PointA))
							{
								listOfLineWithCollHash.Remove(listOfLineWithCollHash[j]);
								lineDeleted = true;
								j--;
							}
						}
						if (listOfLineWithCollHash.Count == 0)
						{
							// An emptied bucket is dropped, and because lineDeleted is set, the
							// new line is not stored either.
							tempList.Remove(hash);
						}
						// coincident line does not exist -> add current line also
						if (!lineDeleted)
						{
							listOfLineWithCollHash.Add(newLine);
						}
					}
				}
			}
			// Output order follows dictionary enumeration, not any chain order.
			foreach (List<Line> lines in tempList.Values)
			{
				foreach (Line l in lines)
				{
					result.Add(l);
				}
			}
			return result;
		}

		#region ICadPolygon implementation (explicit)

		#region methods

		/// <summary>
		/// Includes a closed ring's repeated closing point.
		/// </summary>
		public int VertexCount { get { return base.PointsCount; } }

		/// <summary>
		/// Builds a new list on every access; points that are not Vertex objects appear as null
		/// entries.
		/// </summary>
		public List<IVertex> VerticesToList {
			get {
				// copy all the vertices from polygon to list
				List<IVertex> vertices = new List<IVertex>();
				foreach (QuariNex.Components.Util.Geometry3D.Point p in this.Points)
				{
					Vertex v = p as Vertex;
					vertices.Add(v);
				}
				return vertices;
			}
		}

		[Obsolete ("This property is obsolete; use VerticesToList instead! " +
					"Performance issue: On each access VerticesToList creates a new list and copies all vertices into this list (similar to Vertices)")]
		public IEnumerable<IVertex> Vertices { get { return VerticesToList;} }

		public IVertex Vertex(int index)
		{
			return this[index];
		}
		#endregion

		#region properties

		/// <summary>
		/// Keyed by vertex object; null means the polygon has no texture coordinates.
		/// </summary>
		public Dictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }

		#endregion
		#region additional methods

		/// <summary>
		/// Deletes all Vertices, TextureCoordinates and Tessellations
		/// </summary>
		public override void Clear()
        {
			base.Clear();
			TextureCoords = null;
			_tessellation.Clear();
		}

		/// <summary>
		/// Returns  the topological type of this polygone
		/// </summary>
		public EPolylineType Type { get; set; }

        /// <summary>
        /// Return the Object3D on which this polygon lies. 
        /// </summary>
        public Object3D Object3D
        {
            get { return _object3D; }
            set { _object3D = value; }
        }

		#endregion
		#region Tessellation

		/// <summary>
		/// Returns the TriangleList of the Polygone as IEnumerable
		/// </summary>
		public IEnumerable<ITriangle> Tessellation { get { return _tessellation.Cast<ITriangle>(); } }

		/// <summary>
		/// Returns the TriangleList of the Polygone as List
		/// </summary>
		public IEnumerable<Triangle> TessellationAsList { get { return _tessellation; } }

		/// <summary>
		/// deletes all triangles in the tesselation list
		/// </summary>
		public void ClearTessellation()
		{
			_tessellation.Clear();
			// The owning Object3D is told to reset its triangle list whenever the tessellation
			// changes through these methods.
			if (Object3D != null)
				Object3D.ResetAllTrianglesList();
		}

		/// <summary>
		/// add a triangle to the tessellation list
		/// </summary>
		/// <param name="tr"></param>
		public void AddToTessellation(Triangle tr)
		{
			_tessellation.Add(tr);
			if (Object3D != null)
				Object3D.ResetAllTrianglesList();
		}

		/// <summary>
		/// removes all degenerated vertexes and triangles 
		/// (from the polyline and the tessellation) 
		/// 
		/// returns false if there were no degenerated vertex
		/// </summary>
		/// <returns>true, if any corrections were performed</returns>
		public bool CorrectDegeneratedEdges()
		{
			// Only neighbours are compared, so a ring's closing point, which equals the first
			// point, is kept. Indices are removed from the highest down so earlier removals do not
			// shift the ones still pending. For A,A,B,B,C, indices 1 and 3 are removed in the
			// order 3, then 1, giving A,B,C.
			bool hasChanged = false;

			//In theory this is not possible... but... just in case:

			List<int> todeleteVertexes = new List<int>();

			//remove Vertexes
			for (int i = 1; i < PointsCount; i++)
			{
				if (GetPoint(i) == GetPoint(i - 1))
					todeleteVertexes.Add(i);
			}

			for (int i = todeleteVertexes.Count - 1; i >= 0; i--)
			{
				RemovePointAt(todeleteVertexes[i]);
				hasChanged = true;
			}

			todeleteVertexes.Clear();

			//remove triangles
			for (int i = 0; i < _tessellation.Count; i++)
			{
				Triangle t = _tessellation[i];

				if (t.HasDegeneratedEdges())
					todeleteVertexes.Add(i);
			}

			for (int i = todeleteVertexes.Count - 1; i >= 0; i--)
			{
				_tessellation.RemoveAt(todeleteVertexes[i]);
				hasChanged = true;
			}

			todeleteVertexes.Clear();

			// Called even when nothing was removed.
			if (Object3D != null)
				Object3D.ResetAllTrianglesList();

			return hasChanged;
		}

		/// <summary>
		/// remove a triangle from the tessellation list
		/// </summary>
		/// <param name="tr"></param>
		public void RemoveFromTessellation(Triangle tr)
		{
			_tessellation.Remove(tr);
			if (Object3D != null)
				Object3D.ResetAllTrianglesList();
		}

		/// <summary>
		/// add a triangle to the tessellation list
		/// </summary>
		/// <param name="it"></param>
		public void AddTriangle(ITriangle it)
		{
			// Does not notify Object3D, and an argument that is not a Triangle is stored as null.
			Triangle st = it as Triangle;
			_tessellation.Add(st);
		}

		/// <summary>
		/// count the number of triangle in the polygone
		/// </summary>
		[Obsolete("This method is obsolete; Use property TrianglesCount instead!!")]
		public int CountTriangles()
		{
			return (_tessellation.Count);
		}

		/// <summary>
		/// Return the number of Triangles in the tessellation
		/// </summary>
		public int TrianglesCount
		{
			get { return _tessellation.Count; }
		}

		#endregion

		/// <summary>
		/// Return the number of Points of the polyline
		/// </summary>
		public int Length
		{
			get { return PointsCount; }
		}

		/// <summary>
		/// Add a vertex to the polyline
		/// </summary>
		/// <param name="v"></param>
		public void AppendVertex(IVertex v)
		{
			// The explicit cast throws InvalidCastException when v is not a Geometry3D point.
			base.Append((QuariNex.Components.Util.Geometry3D.Point)v);
		}

		/// <summary>
		/// Each polygon needs at least one point. Its repeated closing point is skipped, and a
		/// point shared between polygons is projected only once, on first sight. Each point is
		/// shifted, then transformed by the scaled matrix, and only X and Y are kept for the 2D
		/// vertex.
		/// </summary>
		public static List<Triangle> TessellatePolygonWithHoles(List<Polygon> polygonList, List<string> errorList)
		{
			List<Triangle> result = new List<Triangle>();
			if (polygonList.Count == 0)
			{
				return result;
			}
			Vector3 vectorShift;
			AMatrix rotationMatrix;
			GetMatrixForSizeNormalisation(polygonList, out rotationMatrix, out vectorShift);
			Dictionary<QuariNex.Components.Util.Geometry2D.Point, QuariNex.Components.Util.Geometry3D.Point> dic2DTo3D = new Dictionary<QuariNex.Components.Util.Geometry2D.Point, QuariNex.Components.Util.Geometry3D.Point>();
			Dictionary<QuariNex.Components.Util.Geometry3D.Point, QuariNex.Components.Util.Geometry2D.Point> dic3DTo2D = new Dictionary<QuariNex.Components.Util.Geometry3D.Point, QuariNex.Components.Util.Geometry2D.Point>();
			foreach (Polygon p in polygonList)
			{
				int pointsCount = p.PointsCount;
				if (p.GetPoint(0) == p.GetPoint(pointsCount - 1))
				{
					pointsCount--;
				}
				for (int i = 0; i < pointsCount; i++)
				{
					QuariNex.Components.Util.Geometry3D.Point p3d = p.GetPoint(i);
					if (!dic3DTo2D.ContainsKey(p3d))
					{
						//shift to point (0,0,0)
						QuariNex.Components.Util.Geometry3D.Point shiftedPoint = Util.Geometry3D.Common.ShiftPoint(p3d, vectorShift);
						//transform from 3D scene into 2D plane
						QuariNex.Components.Util.Geometry3D.Point transformedPoint = Util.Geometry3D.Common.TransformPoint(shiftedPoint, rotationMatrix);
						QuariNex.Components.Model.Geometry2D.Vertex newVertexOn2DPlane = new QuariNex.Components.Model.Geometry2D.Vertex(transformedPoint.X, transformedPoint.Y);
						dic2DTo3D.Add(newVertexOn2DPlane, p3d);
						dic3DTo2D.Add(p3d, newVertexOn2DPlane);
					}
				}
			}
			result = TessellatePolygonWithHoles(polygonList, dic2DTo3D, dic3DTo2D, errorList);
			return result;
		}

        /// <summary>
        /// Chains boundary edges into rings through the edge graph. The closing point is appended
        /// whenever a line ends at the ring's first vertex. The loop stops when no successor is
        /// found or when first and last match with more than 2 points. The square AB, BC, CD, DA
        /// yields A,B,C,D,A. A ring whose successor runs out early is added open. The point-count
        /// guard uses the total boundary count, not a per-ring count.
        /// </summary>
        public static HashSet<Polygon> CalculateBoundingPolygons(IEnumerable<Triangle> triangles, double epsAngle)
        {
            HashSet<Polygon> listResult = new HashSet<Polygon>();
            List<Line> boundingLines = Polygon.CalculateBoundingEdges(triangles);
            QuariNex.Components.Util.GraphTheory.Graph<Line, bool> graph = Line.CalculateEdgeGraph(boundingLines);
            int numberOfBoundingLines = boundingLines.Count;
            // triangle contains out-points of count plus 2 
            while (boundingLines.Count != 0)
            {
                List<Line> undeletedLine = new List<Line>();
                Line randLine = boundingLines.ElementAt(0);
                Polygon newPolygon = new Polygon(EPolylineType.Polygon);
                do
                {
                    if (numberOfBoundingLines + 1 < newPolygon.PointsCount)
                    {
                        // more out-points than out-triangle-lines -> EXIT!
                        break;
                    }
                    newPolygon.AppendVertex(randLine.PointA);
                    if (randLine.PointB.Equals(newPolygon[0]))
                    {
                        // only for first polygon line
                        newPolygon.AppendVertex(randLine.PointB);
                    }
                    boundingLines.Remove(randLine);
                    undeletedLine.Add(randLine);
                    randLine = Line.FindCorrectSuccessor(randLine, graph);
                }
                while (randLine != null &&
                        (!newPolygon[0].Equals(newPolygon[newPolygon.PointsCount - 1]) || newPolygon.PointsCount <= 2));
                // Lines leave the graph only after their ring is finished, so successor lookups
                // during the walk still see them.
                foreach (Line line in undeletedLine)
                {
                    graph.RemoveVertex(line);
                }
                listResult.Add(newPolygon);
            }
            return listResult;
        }
		#endregion
	}

	/// <summary>
	/// Differs from Polygon only in how tessellation corners are copied.
	/// </summary>
	[Serializable]
	public class Surface : Polygon
	{
		public Surface()
		{
		}

		/// <summary>
		/// Always copies the tessellation.
		/// </summary>
		public Surface(Polygon p)
		{
			bool copyTessellation = true;
			CopyFrom(p, copyTessellation);
		}

		// Set all points of p into polygon... 
		public override void CopyFrom(Polygon p, bool copyTessellation)
		{
			Clear();
			// First copy the Vertices so that the multiply used are copied only once
			Dictionary<Vertex, Vertex> vertexMap = new Dictionary<Vertex, Vertex>();
			for (int i = 0; i < p.VertexCount; i++)
			{
				Vertex vFrom = p[i];
				if (!vertexMap.ContainsKey(vFrom))
				{
					// No Copy available
					Vertex vTo = new Vertex(vFrom.X, vFrom.Y, vFrom.Z);
					vertexMap.Add(vFrom, vTo);
					// Append the vertex companion to the list
					AppendVertex(vTo);
				}
				else
				{
					AppendVertex(vertexMap[vFrom]);
				}
			}

			// Hole Triangles Liste kopieren
			if (copyTessellation)
			{
				Vertex[] vertices = new Vertex[3];
				Vertex vertexCopy = new Vertex();
				// Corners found in vertexMap are swapped for their copies; any other corner keeps
				// the original object, shared with p, instead of throwing. The scratch array is
				// refilled for each triangle, and its three elements are passed to the
				// constructor.
				foreach (Triangle tr in p.TessellationAsList)
				{
					for (int i = 0; i < 3; i++)
					{
						vertices[i] = tr.GetPoint(i) as Vertex;
						if (vertexMap.TryGetValue(vertices[i], out vertexCopy))
						{
							vertices[i] = vertexCopy;
						}
					}
					Triangle toTriangle = new Triangle(vertices[0],vertices[1],vertices[2]);
					_tessellation.Add(toTriangle);
				}
			}
            CopyTextureCoordinates(p);
		    Type = p.Type;
		}
	}
}
