using System;
using System.Linq;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Geometry3D
{
    /// <summary>
    /// Serializable except for the owning Object3D, which is marked NonSerialized and so is null
    /// after deserialization until reassigned.
    /// </summary>
    [Serializable]
    public class Solid : ISolid
    {
        [NonSerialized]
        private Object3D _object3D;

        public Object3D Object3D
        {
            get { return _object3D; }
            set { _object3D = value; }
        }

        /// <summary>
        /// A solid with no faces counts as empty, whatever its faces would contain.
        /// </summary>
        public bool IsEmpty()
        {
            int count = _faces.Count;

            if (count > 0)
                return false;
            else
                return true;
        }

        #region ISolid interface implementation

        public IEnumerable<IFace> Faces
        {
            get { return _faces.Cast<IFace>(); }
        }

        public IEnumerable<Face> FaceList
        {
            get { return _faces; }
        }

        public int FacesCount
        {
            get { return _faces.Count; }
        }

        /// <summary>
        /// Duplicates are ignored, but the face is always re-pointed at this solid's Object3D and
        /// the cached lists reset. A face that is not a Face becomes null here and throws at the
        /// Object3D assignment.
        /// </summary>
        public void Add(IFace f)
        {
            Face face = f as Face;

            if (!_faces.Contains(face))
            {
                _faces.Add(face);
            }

            // Runs even when the face was already present, so re-adding refreshes its owner.
            face.Object3D = Object3D;

            if (Object3D != null)
            {
                // The owner caches triangles and polygons built from the faces; any change to the
                // face set must reset both.
                Object3D.ResetAllTrianglesList();
                Object3D.ResetAllPolygonsList();
            }
        }

        public void Remove(IFace f)
        {
            Face face = f as Face;

            _faces.Remove(face);

            if (Object3D != null)
            {
                Object3D.ResetAllTrianglesList();
                Object3D.ResetAllPolygonsList();
            }

            // The owner link is cleared after the caches are reset, even if the face was not in
            // the list.
            face.Object3D = null;          
        }

        public void Clear()
        {
            _faces.Clear();

            if (Object3D != null)
            {
                Object3D.ResetAllTrianglesList();
                Object3D.ResetAllPolygonsList();
            }
        }

        /// <summary>
        /// Clear runs first, so copying replaces the faces rather than merging. Each face is
        /// deep-copied into a new Face, so the two solids share no Face instances.
        /// </summary>
        public void CopyFrom(ISolid solid)
        {
            Clear();

            Solid solidFrom = solid as Solid;

            foreach (Face faceFrom in solidFrom.FaceList)
            {
                Face face = new Face();

                face.CopyFrom(faceFrom);

                Add(face);
            }
        }
        #endregion

        protected List<Face> _faces = new List<Face>();

        /// <summary>
        /// Collects distinct points from both the plain triangles and the polygon outlines of every
        /// face; equality follows Point's own Equals and GetHashCode.
        /// </summary>
        public HashSet<Point> Vertices()
        {
            HashSet<Point> points = new HashSet<Point>();

            foreach (Face face in _faces)
            {
                foreach (Triangle triangle in face.TriangleList)
                {
                    foreach (Point p in triangle.Points)
                    {
                        if (!points.Contains(p))
                            points.Add(p);
                    }
                }

                foreach (Polygon polygon in face.PolygonList)
                {
                    foreach (Point p in polygon.Points)
                    {
                        if (!points.Contains(p))
                            points.Add(p);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Polygons contribute their tessellation triangles and faces their own triangles, so the
        /// result covers the whole surface. Shared triangles are not deduplicated.
        /// </summary>
        public List<Triangle> AllTriangles()
        {
            List<Triangle> list = new List<Triangle>();

            foreach (Face face in FaceList)
            {
                foreach (Polygon polygon in face.PolygonList)
                {
                    list.AddRange(polygon.TessellationAsList);
                }

                list.AddRange(face.TriangleList);
            }

            return list;
        }

        /// <summary>
        /// A single curved face is enough to treat the solid as curved; a solid with no faces is
        /// not curved.
        /// </summary>
        public bool IsCurved()
        {
            foreach (Face f in FaceList)
            {
                if (f.Shape == EFaceShape.Curved)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Divergence-theorem volume: each triangle contributes its area times the mean of normal·p
        /// over its corners, divided by 3. For a closed surface with outward normals the sum is the
        /// enclosed volume; inward normals give a negative result, and an open surface gives no
        /// meaningful value.
        /// </summary>
        public double CalculateVolume()
        {
            List<Triangle> listOfTriangles = AllTriangles();
            double volume = 0.0;

            foreach (Triangle t in listOfTriangles)
            {
                double fSum = 0.0;
                QuariNex.Components.Util.VMP.Vector3 normal = t.CalcNormal();
                foreach (Point p in t.Points)
                {
                    fSum += normal.DotProduct(p.ToVector3());
                }

                // Area / 3 * fSum is area times the average of the three dot products, which are
                // equal for a flat triangle.
                volume += t.Area() / 3 * fSum;
            }

            // The final division by 3 turns the surface integral of p·n into a volume.
            volume /= 3;
            return volume;
        }
    }

    /// <summary>
    /// Provides a structure to store information about a face and its polygons as well as its triangles in the rendering area.
    /// </summary>
    public class FaceContainer
    {
        /// <summary>
        /// Hashset of cpi faces
        /// </summary>
        private HashSet<Face> _faces = new HashSet<Face>();

        /// <summary>
        /// Hashset of rendering triangles
        /// </summary>
        private HashSet<Triangle> hashSetTriangles = new HashSet<Triangle>();

        public FaceContainer()
        {
        }

        /// <summary>
        /// Adds a cpi face to the HashSet
        /// </summary>
        /// <param name="cpiFace">cpi face</param>
        /// <returns>always 0</returns>
        public int Add(Face cpiFace)
        {
            _faces.Add(cpiFace);
            return 0;
        }

        /// <summary>
        /// Return a boolean if the Hashset contains this cpi face
        /// </summary>
        /// <param name="cpiFace">cpi face</param>
        /// <returns>bool</returns>
        public bool Contains(Face cpiFace)
        {
            return _faces.Contains(cpiFace);
        }

        /// <summary>
        /// Return a list of the Hashset
        /// </summary>
        /// <returns>list of cpi faces</returns>
        public List<Face> GetFaces()
        {
            // Returns a copy, so callers can modify the list without affecting the container; the
            // order follows the set and is not guaranteed.
            List<Face> cpiFaces = new List<Face>();
            foreach (Face face in _faces)
            {
                cpiFaces.Add(face);
            }
            return cpiFaces;
        }

        /// <summary>
        /// Return a boolean if the trianglesHashset contains the rendering triangle
        /// </summary>
        /// <param name="cpiTriangle">rendering triangle</param>
        /// <returns>bool</returns>
        public bool Contains(Triangle cpiTriangle)
        {
            return hashSetTriangles.Contains(cpiTriangle);
        }

        /// <summary>
        /// Adds a rendering triangle to the TrianglesHashset
        /// </summary>
        /// <param name="cpiTriangle">rendering triangle</param>
        /// <returns>always 0</returns>
        public int Add(Triangle cpiTriangle)
        {
            hashSetTriangles.Add(cpiTriangle);
            return 0;
        }

        /// <summary>
        /// Return a list of the TrianglesHashset
        /// </summary>
        /// <returns>list of rendering triangles</returns>
        public List<Triangle> GetTriangles()
        {
            List<Triangle> cpiTriangles = new List<Triangle>();
            foreach (Triangle triangle in hashSetTriangles)
            {
                cpiTriangles.Add(triangle);
            }
            return cpiTriangles;
        }
    }
}
