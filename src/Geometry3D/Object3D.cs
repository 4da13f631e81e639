using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Localization.Properties;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;
using IPolygon = QuariNex.Components.Util.Geometry3D.IPolygon;

namespace QuariNex.Components.Model.Geometry3D
{
    /// <summary>
    /// Serialization goes through GetObjectData, which writes only the unit and the five geometry
    /// collections. Identity, material, flags and the cached lists are not part of the stream.
    /// </summary>
    [Serializable]
    public class Object3D : GeometricElement, IObject3D, ICpiPersistenceData, System.Runtime.Serialization.ISerializable
    {
        #region private fields

        /// <summary>
        /// Backing value for Deleted. Only the property setter clears geometry in response to it;
        /// ShiftGeometry sets it back to false directly, with no side effects.
        /// </summary>
        private bool _deleted;
        /// <summary>
        /// Current material. The Material setter tracks changes against _originalMaterial, but
        /// ShiftContent writes this field directly and so leaves that tracking untouched.
        /// </summary>
        protected Material _material;
        /// <summary>
        /// Material that was in place before the first change made through the Material setter.
        /// Null means no change is recorded, and it is cleared again when the setter receives this
        /// same object back.
        /// </summary>
        private Material _originalMaterial;
        /// <summary>
        /// Standard or opening construct, as exposed by GeometryType; ShiftContent copies it from
        /// the source object.
        /// </summary>
        protected Core.EGeometryType _geometryType;
        /// <summary>
        /// Marks the object as an opening body. A negative object has no openings of its own, the
        /// public MergeWithOpenings overloads return -2 for it, and UnionNegative accepts only
        /// objects with this flag set.
        /// </summary>
        private bool _negative;

        /// <summary>
        /// Cache behind AllTriangles, where an empty list means not built. Every method that
        /// changes triangles or tessellations therefore calls ResetAllTrianglesList. The list
        /// instance is never replaced, which is what lets AllTriangles lock on it.
        /// </summary>
        protected List<Triangle> _allTriangles = new List<Triangle>();
        /// <summary>
        /// Cache behind AllPolygons, kept on the same terms as the triangle cache:
        /// ResetAllPolygonsList empties it on structural changes and AllPolygons refills it on the
        /// next call.
        /// </summary>
        protected List<Polygon> _allPolygons = new List<Polygon>();

        #endregion

        #region public members

        /// <summary>
        /// Constructor
        /// </summary>
        public Object3D(IInitializer initObj)
            : this(initObj.Id, initObj.Name, Util.Unit.ToUnit(initObj.Unit))
        {
            // The chained constructor has already run with the converted unit. This check rejects
            // an initializer whose unit string Util.Unit.ToUnit could not map, after the base
            // object has been set up.
            if (Unit == EUnit.unknown)
            {
                throw new ArgumentException("Unit == Util.EUnit.unknown");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Object3D(string id, string name, EUnit u)
            : base(id, name, u)
        {
            // Both public constructors end here, so Negative, BelongsToCompositeContainer and
            // RefID always start from the values Init sets.
            Init();
        }

        /// <summary>
        /// Data / Member
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// Parent
        /// </summary>
        public IContainer Parent { get; set; }

        string IObject3D.Unit
        {
            // Gives IObject3D callers the unit as the EUnit member's name produced by ToString,
            // rather than the enum value.
            get { return Unit.ToString(); }
        }

        /// <summary>
        /// Indicates if a standard or an opening construct
        /// </summary>
        public Core.EGeometryType GeometryType
        {
            get { return _geometryType; }
            set { _geometryType = value; }
        }

        /// <summary>
        /// Every member of the class reads geometry through this getter, so LoadGeometry is called
        /// before each access. Only ShiftGeometry bypasses it, by writing base.Geometry.
        /// </summary>
        protected override Geometry Geometry
        {
            get
            {
                // Object geometry must first be loaded from pm - use lazy instantiation
                LoadGeometry();
                return base.Geometry;
            }
        }

        /// <summary>
        /// Flag for deleted data
        /// </summary>
        public override bool Deleted
        {
            get { return _deleted; }
            set
            {
                // Acts only on a real change. Switching to deleted calls ClearGeometry, which
                // drops triangles, polygons, faces, solids, caches and bounding boxes. Switching
                // back to false restores none of them.
                if (value != _deleted)
                {
                    _deleted = value;
                    if (_deleted)
                    {
                        ClearGeometry();
                    }
                }
            }
        }

        /// <summary>
        /// Flag for element used to cut openings
        /// </summary>
        public bool Negative
        {
            get { return _negative; }
            set { _negative = value; }
        }

         public bool BelongsToCompositeContainer { get; set; }

         /// <summary>
         /// True as soon as the object has one loose triangle. Otherwise true only if every
         /// top-level polygon has a non-empty tessellation; polygons inside faces and solids are
         /// not inspected. An object with neither loose triangles nor polygons counts as
         /// tessellated, because the loop never runs.
         /// </summary>
         public bool IsTessellated
         {
            get
            {
               if (Geometry.Triangles.Count > 0)
               {
                  return true;
               }
               else
               {
                  bool tessellated = true;
                  for (int i = 0; i < Geometry.Polygons.Count; i++)
                  {
                     Polygon polygon = Geometry.Polygons[i];
                     if (polygon.Tessellation.Count() == 0)
                     {
                        tessellated = false;
                        break;
                     }
                  }

                  return tessellated;
               }
            }
         }

        /// <summary>
        /// Associated material
        /// </summary>
        public IMaterial Material
        {
            get { return _material; }
            set
            {
                // Only a Material instance is stored; any other IMaterial, or null, clears
                // _material and leaves _originalMaterial as it is. Trace: with M0 set, assigning A
                // records M0 as original; assigning M0 again matches the original and resets it to
                // null. If no material was set before, the first assignment records null, so the
                // following change records that first material.
                Material mat = value as Material;
                if (mat != null)
                {
                    if (_originalMaterial == null)
                    {
                        _originalMaterial = _material;
                    }
                    else if (_originalMaterial == mat)
                    {
                        _originalMaterial = null;
                    }

                    _material = mat;
                }
                else
                {
                    _material = null;
                }
            }
        }

        /// <summary>
        /// Original material; only set if material has been changed!
        /// </summary>
        public IMaterial OriginalMaterial
        {
            get { return _originalMaterial; }
        }


        /// <summary>
        /// Returns a list of all triangles
        /// </summary>
        public IEnumerable<ITriangle> Triangles
        {
            // Lazily cast view over the loose triangles only. Triangles of polygon tessellations,
            // faces and solids are reached through AllTriangles.
            get { return Geometry.Triangles.Cast<ITriangle>(); }
        }

        /// <summary>
        /// Returns a list of all triangles
        /// </summary>
        public IEnumerable<Triangle> TriangleList
        {
            get { return Geometry.Triangles; }
        }

        /// <summary>
        /// Obsolete; Amount of triangles; use property TrianglesCount instead!
        /// </summary>
        [Obsolete("This property is obsolete; Use property TrianglesCount instead!!")]
        public int CountTriangles
        {
            get { return Geometry.Triangles.Count; }
        }

        /// <summary>
        /// Amount of triangles
        /// </summary>
        public int TrianglesCount
        {
            // Counts loose triangles only, matching Triangles and TriangleList.
            get { return Geometry.Triangles.Count; }
        }

        /// <summary>
        /// Returns a list of all polygons
        /// </summary>
        public IEnumerable<QuariNex.Components.CPI.IPolygon> Polygons
        {
            // Top-level polygons only. AllPolygons also collects the polygons held by faces and
            // solids.
            get { return Geometry.Polygons.Cast<QuariNex.Components.CPI.IPolygon>(); }
        }

        /// <summary>
        /// Returns a list of all polygons
        /// </summary>
        public IEnumerable<Polygon> PolygonList
        {
            get { return Geometry.Polygons; }
        }

        /// <summary>
        /// Obsolete; Amount of polygons; use property PolygonsCount instead!
        /// </summary>
        [Obsolete("This property is obsolete; Use property PolygonsCount instead!!")]
        public int CountPolygons
        {
            get { return Geometry.Polygons.Count; }
        }

        /// <summary>
        /// Amount of polygons
        /// </summary>
        public int PolygonsCount
        {
            get { return Geometry.Polygons.Count; }
        }

        /// <summary>
        /// Returns a list of all solids
        /// </summary>
        public IEnumerable<ISolid> Solids
        {
            // Solids stored directly on the object, exposed as the CPI interface type.
            get { return Geometry.Solids.Cast<ISolid>(); }
        }

        /// <summary>
        /// Returns a list of all solids
        /// </summary>
        public IEnumerable<Solid> SolidList
        {
            get { return Geometry.Solids; }
        }

        /// <summary>
        /// Obsolete; Amount of solids; use property SolidsCount instead!
        /// </summary>
        [Obsolete("This property is obsolete; Use property SolidsCount instead!!")]
        public int CountSolids
        {
            get { return Geometry.Solids.Count; }
        }

        /// <summary>
        /// Amount of solids
        /// </summary>
        public int SolidsCount
        {
            get { return Geometry.Solids.Count; }
        }

        /// <summary>
        /// Returns a list of all faces (without solids)
        /// </summary>
        public IEnumerable<IFace> Faces
        {
            // Faces stored directly on the object. Faces that belong to solids are reached through
            // each Solid instead.
            get { return Geometry.Faces.Cast<IFace>(); }
        }

        /// <summary>
        /// Returns a list of all faces (without solids)
        /// </summary>
        public IEnumerable<Face> FaceList
        {
            get { return Geometry.Faces; }
        }

        /// <summary>
        /// Obsolete; Amount of faces (without solids); use property FacesCount instead!
        /// </summary>
        [Obsolete("This property is obsolete; Use property FacesCount instead!!")]
        public int CountFaces
        {
            get { return Geometry.Faces.Count; }
        }

        /// <summary>
        /// Amount of faces (without solids)
        /// </summary>
        public int FacesCount
        {
            get { return Geometry.Faces.Count; }
        }

        /// <summary>
        /// Reference text, set to String.Empty by Init. IsValid passes it to
        /// CpiValidator.ValidateProperty together with the arguments 128 and true.
        /// </summary>
        public string RefID { get; set; }

        /// <summary>
        /// List of all polygons
        /// </summary>
        /// <returns>The iterator to all edges</returns>
        public List<Polygon> AllPolygons()
        {
            // An empty cache means not built, so the first call after a reset fills it in this
            // order: top-level polygons, then face polygons, then the polygons of every solid
            // face. An object with no polygons at all leaves the cache empty, so it is scanned
            // again on every call. Tessellation triangles are not included.
            if (_allPolygons.Count == 0)
            {
                // The cache list itself serves as the lock object while it is filled.
                lock (_allPolygons)
                {
                    for (int i = 0; i < Geometry.Polygons.Count; i++)
                    {
                        Polygon poly = Geometry.Polygons[i];
                        _allPolygons.Add(poly);
                    }
                    foreach (Face face in Geometry.Faces)
                    {
                        foreach (Polygon poly in face.Polygons)
                        {
                            _allPolygons.Add(poly);
                        }
                    }
                    // ReSharper disable HeapView.PossibleBoxingAllocation
                    foreach (Solid sol in Geometry.Solids)
                    // ReSharper restore HeapView.PossibleBoxingAllocation
                    {
                        foreach (Face face in sol.Faces)
                        {
                            foreach (Polygon poly in face.PolygonList)
                            {
                                _allPolygons.Add(poly);
                            }
                        }
                    }
                }
            }
            return _allPolygons;
        }

        /// <summary>
        /// gets the bounding polygons each centered at the main plane of a set of triangles
        /// triangles face to the same direction and are ordered as CCW
        /// </summary>
        /// <returns></returns>
        public List<Polygon> GetAllSurfaces(double epsAngle)
        {
            // Works only on faces of solids; loose triangles, top-level polygons and direct faces
            // contribute nothing. Polygon.CalculateBoundingPolygons groups each face's triangles
            // using the given angle tolerance, and every resulting outline is wrapped in a
            // Surface, so one face can yield several entries.
            List<Polygon> surfaceList = new List<Polygon>();
            foreach (Solid sol in Solids)
            {
                foreach (Face face in sol.Faces)
                {
                    // The set drops a triangle that is listed twice in the same face before the
                    // outlines are calculated.
                    HashSet<Triangle> ts = new HashSet<Triangle>();
                    foreach (Triangle triangle in face.Triangles)
                    {
                        ts.Add(triangle);
                    }
                    HashSet<Polygon> resPolygons = Polygon.CalculateBoundingPolygons(ts, epsAngle);
                    foreach (Polygon poly in resPolygons)
                    {
                        Surface surface = new Surface(poly);
                        surfaceList.Add(surface);
                    }
                }
            }
            return surfaceList;
        }

        /// <summary>
        /// List of all triangles
        /// </summary>
        /// <returns>The iterator to all triangles</returns>
        public List<Triangle> AllTriangles()
        {
            // Built on first use after a reset, in this order: loose triangles, then tessellations
            // of top-level polygons, then for each direct face its polygons' tessellations
            // followed by its own triangles, then the same for every solid face. Callers receive
            // the cache list itself, so a list they hold becomes empty at the next
            // ResetAllTrianglesList.
            if (_allTriangles.Count == 0)
            {
                lock (_allTriangles)
                {
                    foreach (Triangle tri in Geometry.Triangles)
                    {
                        _allTriangles.Add(tri);
                    }
                    for (int i = 0; i < Geometry.Polygons.Count; i++)
                    {
                        Polygon poly = Geometry.Polygons[i];
                        foreach (Triangle tri in poly.Tessellation)
                        {
                            _allTriangles.Add(tri);
                        }
                    }
                    foreach (Face face in Geometry.Faces)
                    {
                        foreach (Polygon poly in face.Polygons)
                        {
                            foreach (Triangle tri in poly.Tessellation)
                            {
                                _allTriangles.Add(tri);
                            }
                        }
                        foreach (Triangle tri in face.TriangleList)
                        {
                            _allTriangles.Add(tri);
                        }
                    }
                    foreach (Solid sol in Geometry.Solids)
                    {
                        foreach (Face face in sol.Faces)
                        {
                            foreach (Polygon poly in face.Polygons)
                            {
                                foreach (Triangle tri in poly.Tessellation)
                                {
                                    _allTriangles.Add(tri);
                                }
                            }
                            foreach (Triangle tri in face.TriangleList)
                            {
                                _allTriangles.Add(tri);
                            }
                        }
                    }
                }
            }
            return _allTriangles;
        }
        
        public List<Triangle> AllTrianglesWithoutPolygonTessellation()
        {
            // Builds a new list on every call instead of using the cache: loose triangles plus the
            // triangle lists of direct faces and solid faces. Unlike AllTriangles, it skips every
            // polygon tessellation.
            List<Triangle> allTriangles = new List<Triangle>();

            foreach (Triangle tri in Geometry.Triangles)
            {
                allTriangles.Add(tri);
            }
            foreach (Face face in Geometry.Faces)
            {
                foreach (Triangle tri in face.TriangleList)
                {
                    allTriangles.Add(tri);
                }
            }
            foreach (Solid sol in Geometry.Solids)
            {
                foreach (Face face in sol.Faces)
                {
                    foreach (Triangle tri in face.TriangleList)
                    {
                        allTriangles.Add(tri);
                    }
                }
            }
            return allTriangles;
        }

        /// <summary>
        /// Walks up through Parent while each ancestor is a composite Container and remembers the
        /// last one, giving the topmost composite in an unbroken chain. Example: object, composite
        /// C1, composite C2, then plain P gives C2's ID. With no composite ancestor, the result is
        /// null if onlyComposite is true and this object's ID otherwise. A Parent that is not a
        /// Container yields null regardless of onlyComposite.
        /// </summary>
        public string GetCompositeID(bool onlyComposite)
        {
            string compositID = null;
            Container parent = Parent as Container;
            if (parent == null)
            {
                return compositID;
            }
            while (parent.IsComposite)
            {
                compositID = parent.ID;
                parent = parent.Parent as Container;
                if (parent == null)
                {
                   return compositID;
                }
            }
            if (compositID == null && !onlyComposite)
            {
                return ID;
            }
            return compositID;
        }

        /// <summary>
        /// Same upward walk as GetCompositeID, but it returns the topmost composite Container
        /// itself. With no composite ancestor it returns this object, or null when onlyComposite is
        /// set. A Parent that is not a Container still yields this object when onlyComposite is
        /// false.
        /// </summary>
        public CpiObject GetCompositeObject(bool onlyComposite)
        {
            Container compositObj = null;
            Container parent = Parent as Container;
            while (parent != null && parent.IsComposite)
            {
                compositObj = parent;
                parent = parent.Parent as Container;
            }
            if (compositObj == null && !onlyComposite)
            {
                return this;
            }
            return compositObj;
        }

        /// <summary>
        /// Returns null unless the direct Parent is a composite Container. For such a parent the
        /// answer comes from the parent's own GetCompositeParent, and a result that is not a
        /// Container becomes null through the cast.
        /// </summary>
        public Container GetCompositeParent()
        {
            Container parent = Parent as Container;
            if (parent != null)
            {
                if (parent.IsComposite)
                {
                    return parent.GetCompositeParent() as Container;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Clears all geometry data
        /// </summary>
        public void ClearGeometry()
        {
            // Bounding boxes are cleared first because ClearBoundingBoxes walks AllTriangles and
            // the polygon tessellations. After Geometry.Clear those triangles could no longer be
            // reached, and their boxes would keep old extents. The caches are emptied next, so
            // later AllTriangles or AllPolygons calls do not return removed elements.
            ClearBoundingBoxes();
            ResetAllTrianglesList();
            ResetAllPolygonsList();
            
            Geometry.Clear();
        }

        /// <summary>
        /// Clears only triangle list
        /// </summary>
        public void ClearTriangleList()
        {
            // Only loose triangles are removed; tessellations and face and solid triangles remain.
            // Bounding boxes and the polygon cache are not touched.
            Geometry.Triangles.Clear();
            ResetAllTrianglesList();
        }

        /// <summary>
        /// Inserts a new triangle
        /// </summary>
        public void Insert(Triangle t)
        {
            // Unlike Add, Insert keeps the triangle's corner objects as they are instead of
            // passing them through AddVertex first.
            Geometry.Triangles.Add(t);
            t.Object3D = this;
            ResetAllTrianglesList();
        }

        /// <summary>
        /// Removes a triangle
        /// </summary>
        public void Remove(Triangle t)
        {
            // Clears the triangle's Object3D link even if it was not in the loose list. Triangles
            // inside faces, solids or tessellations stay in place; DeepRemove handles those.
            Geometry.Triangles.Remove(t);
            t.Object3D = null;
            ResetAllTrianglesList();
        }

        /// <summary>
        /// Inserts a new polygon
        /// </summary>
        public void Insert(Polygon p)
        {
            // As with Insert(Triangle), the corners bypass AddVertex. Both caches are reset
            // because the polygon and its tessellation triangles now belong in AllPolygons and
            // AllTriangles.
            Geometry.Polygons.Add(p);
            p.Object3D = this;
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Removes a polygon
        /// </summary>
        public void Remove(Polygon p)
        {
            // Clears the polygon's Object3D link and both caches. Faces or solids that also hold
            // the polygon keep it; DeepRemove(Polygon) covers those.
            Geometry.Polygons.Remove(p);
            p.Object3D = null;
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Remove a face
        /// </summary>
        public void Remove(Face f)
        {
            // Only the object's own face list changes. A solid that also holds the face keeps it,
            // which DeepRemove(Face) covers.
            Geometry.Faces.Remove(f);
            f.Object3D = null;
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Remove a solid
        /// </summary>
        public void Remove(Solid s)
        {
            // The solid and everything inside it leave the caches; the Object3D links of its faces
            // are left as they are.
            Geometry.Solids.Remove(s);
            s.Object3D = null;
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Round vertex coordinates
        /// </summary>
        public void RoundVertexCoordinates()
        {
            // Delegates entirely to Rebuild, which clears the vertex store and registers every
            // corner of every element again.
            Rebuild();
        }

        /// <summary>
        /// Deep removes a face
        /// </summary>
        /// <param name="f"></param>
        public void DeepRemove(Face f)
        {
            // Takes the face out of the direct face list and out of every solid, then resets both
            // caches, because its polygons and triangles leave AllPolygons and AllTriangles.
            Geometry.Faces.Remove(f);
            f.Object3D = null;
            // remove from all solids
            foreach (Solid solid in SolidList)
            {
                solid.Remove(f);
            }
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Deep removes a polygon
        /// </summary>
        /// <param name="p"></param>
        public void DeepRemove(Polygon p)
        {
            // Remove(p) handles the top-level list and the Object3D link. The loops then take the
            // same polygon out of every solid face and every direct face.
            Remove(p);
            // remove from all solids
            foreach (Solid solid in SolidList)
            {
                foreach (Face f in solid.FaceList)
                {
                    f.Remove(p);
                }
            }
            // remove from all faces
            foreach (Face f in FaceList)
            {
                f.Remove(p);
            }
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Deep removes a triangle
        /// </summary>
        /// <param name="t"></param>
        public void DeepRemove(Triangle t)
        {
            // Mirrors DeepRemove(Polygon) for a triangle. Only the triangle cache is reset,
            // because AllPolygons holds no triangles.
            Remove(t);
            // remove from all solids
            foreach (Solid solid in SolidList)
            {
                foreach (Face f in solid.FaceList)
                {
                    f.Remove(t);
                }
            }
            // remove from all faces
            foreach (Face f in FaceList)
            {
                f.Remove(t);
            }
            ResetAllTrianglesList();
        }
        
        /// <summary>
        /// Reset all existing geometric help data
        /// </summary>
        public void ResetGeometricHelpData()
        {
            // ClearTrianglePlanes and ClearBoundingBoxes both walk AllTriangles, so they run while
            // that cache still matches the geometry. The resets afterwards make the next caller
            // rebuild both caches from the current elements.
            ClearTrianglePlanes();
            ClearBoundingBoxes();
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Forces the triangles to calculate their planes
        /// </summary>
        public void ClearTrianglePlanes()
        {
            // Reaches every triangle in AllTriangles, including tessellations and face and solid
            // triangles, so each one recomputes its plane on next use.
            foreach (Triangle t in AllTriangles())
            {
                t.ClearPlane();
            }
        }

        /// <summary>
        /// Forces all triangles to be resetted
        /// </summary>
        public void ResetAllTrianglesList()
        {
            // Emptying the list marks it as not built; AllTriangles refills it on its next call.
            _allTriangles.Clear();
        }

        /// <summary>
        /// Enforces allPolygons to be recalculated
        /// </summary>
        public void ResetAllPolygonsList()
        {
            _allPolygons.Clear();
        }

        /// <summary>
        /// Forces all triangle bounding boxes to recacluate
        /// </summary>
        public void ClearBoundingBoxes()
        {
            // Clears the object's own box, then every triangle's box through AllTriangles, then
            // the tessellation triangles of top-level polygons once more through
            // TessellationAsList. When the parent is a composite Container, the composite object's
            // box is cleared as well, so an enclosing composite does not keep extents from the old
            // geometry.
            ClearBoundingBox();
            foreach (Triangle t in AllTriangles())
            {
                t.ClearBoundingBox();
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Polygon poly in Geometry.Polygons)
            {
                IEnumerable<Triangle> tessellation = poly.TessellationAsList;
                foreach (Triangle t in tessellation)
                {
                    t.ClearBoundingBox();
                }
            }

            {
                // A null or non-Container result from GetCompositeObject(true) skips the clear,
                // and so does a box that is already null.
                if (Parent != null && Parent.IsComposite)
                {
                    Container containerParent = Parent as Container;
                    if (containerParent != null)
                    {
                        Container compositeObj = containerParent.GetCompositeObject(true) as Container;
                        if (compositeObj != null)
                        {
                            if (compositeObj.BoundingBox != null)
                            {
                                compositeObj.ClearBoundingBox();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does a rebuild of the object in case that h3d checking was not done
        /// </summary>
        [Obsolete("This method is obsolete; Use UpdateVertices() instead!!")]
        public void CheckObject()
        {
           UpdateVertices();
        }

        /// <summary>
        /// Does a rebuild of the object in case of wrong vertex amount
        /// -> this method is only meaningful for test purpose
        /// </summary>
        public void UpdateVertices()
        {
           // Gathers every corner point the geometry references into a new octree that uses the
           // unit's default tolerance and precision. These are tessellation and face triangles of
           // direct and solid faces, top-level polygon tessellations and outlines, and loose
           // triangles. If the octree's count differs from VerticesCount, Rebuild registers all
           // corners again.
           var oct = new Util.Geometry3D.Octree(Util.Geometry3D.Octree.DefaultEps(Unit), Util.Geometry3D.Octree.DefaultPrec(Unit));

            foreach (Face face in Geometry.Faces)
            {
                foreach (Polygon poly in face.PolygonList)
                {
                    foreach (ITriangle iTriangle in poly.Tessellation)
                    {
                        var triangle = iTriangle as Triangle;

                        for (int numPoints = 2; numPoints >= 0; numPoints--)
                        {
                            oct.Insert(triangle.GetPoint(numPoints));
                        }
                    }
                }

                foreach (Triangle t in face.TriangleList)
                {
                    for (int numPoints = 2; numPoints >= 0; numPoints--)
                    {
                        oct.Insert(t.GetPoint(numPoints));
                    }
                }
            }

            foreach (Solid solid in Geometry.Solids)
            {
                foreach (Face face in solid.FaceList)
                {
                    foreach (Polygon poly in face.PolygonList)
                    {
                        foreach (ITriangle iTriangle in poly.Tessellation)
                        {
                            var triangle = iTriangle as Triangle;

                            for (int numPoints = 2; numPoints >= 0; numPoints--)
                            {
                                oct.Insert(triangle.GetPoint(numPoints));
                            }
                        }
                    }
                    foreach (Triangle t in face.TriangleList)
                    {
                        for (int numPoints = 2; numPoints >= 0; numPoints--)
                        {
                            oct.Insert(t.GetPoint(numPoints));
                        }
                    }
                }
            }

            foreach (Polygon poly in Geometry.Polygons)
            {
                foreach (ITriangle iTriangle in poly.Tessellation)
                {
                  var t = iTriangle as Triangle;

                    for (int numPoints = 2; numPoints >= 0; numPoints--)
                    {
                        oct.Insert(t.GetPoint(numPoints));
                    }
                }
                // Top-level polygons also contribute their outline points, not only their
                // tessellation corners.
                for (int numPoints = 0; numPoints < poly.PointsCount; numPoints++)
                {
                    oct.Insert(poly.GetPoint(numPoints));
                }
            }

            foreach (Triangle t in Geometry.Triangles)
            {
                for (int numPoints = 0; numPoints < 3; numPoints++)
                {
                    oct.Insert(t.GetPoint(numPoints));
                }
            }

            if (oct.Count != VerticesCount)
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Helper method for rebuilding the object
        /// </summary>
        private void RebuildTriangles(IEnumerable<Triangle> triangles)
        {
            // Each corner is replaced by whatever Add returns for it, cast to Vertex; a result
            // that is not a Vertex leaves the slot null.
            foreach (Triangle triangle in triangles)
            {
                for (int j = 0; j < 3; j++)
                {
                    triangle[j] = Add(triangle[j]) as Vertex;
                }
            }
        }
        /// <summary>
        /// Outline points are rewritten first and the tessellation triangles after them, so both
        /// refer to the objects that Add returned.
        /// </summary>
        private void RebuildPolygons(IEnumerable<Polygon> polygons)
        {
            foreach (Polygon polygon in polygons)
            {
                for (int numVertex = 0; numVertex < polygon.PointsCount; numVertex++)
                {
                    polygon[numVertex] = Add(polygon[numVertex]) as Vertex;
                }
                RebuildTriangles(polygon.TessellationAsList);
            }
        }
        private void RebuildFaces(IEnumerable<Face> faces)
        {
            foreach (Face face in faces)
            {
                RebuildPolygons(face.PolygonList);
                RebuildTriangles(face.TriangleList);
            }
        }
        /// <summary>
        /// Solids hold no loose elements, so rebuilding a solid means rebuilding each of its faces.
        /// </summary>
        private void RebuildSolids(IEnumerable<Solid> solids)
        {
            foreach (Solid solid in solids)
            {
                RebuildFaces(solid.FaceList);
            }
        }
        /// <summary>
        /// Rebuilds the geometric data
        /// </summary>
        private void Rebuild()
        {
            // IsReadOnly is saved and written back so the flag after the rebuild equals the one
            // before, whatever ClearVertices and the vertex Add calls do to it. ClearVertices runs
            // first, so the store is refilled only from corners still referenced, in the order
            // loose triangles, polygons, faces, solids.
            bool isReadOnly = IsReadOnly;
            ClearVertices();
            RebuildTriangles(TriangleList);
            RebuildPolygons(PolygonList);
            RebuildFaces(FaceList);
            RebuildSolids(SolidList);
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Adds a new triangle
        /// </summary>
        public void Add(Triangle t)
        {
            // Corners are swapped for the stored vertices before the triangle joins the list. The
            // triangle is then linked to this object and the triangle cache is reset; the polygon
            // cache is not affected.
            AddVerticesToOctree(t);
            Geometry.Triangles.Add(t);
            t.Object3D = this;
            ResetAllTrianglesList();
        }

        /// <summary>
        /// Adds a new polygon
        /// </summary>
        public void Add(QuariNex.Components.CPI.IPolygon p)
        {
            // Passes the argument on as a Polygon, so the concrete overload does the vertex and
            // cache work.
            Add(p as Polygon);
        }

        /// <summary>
        /// Adds a new triangle
        /// </summary>
        public void Add(ITriangle p)
        {
            Add(p as Triangle);
        }
        /// <summary>
        /// Adds a new polygon
        /// </summary>
        public void Add(Polygon p)
        {
            // Same pattern as Add(Triangle). AddVerticesToOctree(Polygon) also handles closure and
            // tessellation corners, and both caches are reset because the polygon and its
            // tessellation are new to them.
            AddVerticesToOctree(p);
            Geometry.Polygons.Add(p);
            p.Object3D = this;
            ResetAllTrianglesList();
            ResetAllPolygonsList();
        }

        /// <summary>
        /// Adds a new solid
        /// </summary>
        public void Add(ISolid s)
        {
            Add(s as Solid);
        }

        /// <summary>
        /// Adds a new solid
        /// </summary>
        public void Add(Solid s)
        {
            // A null solid, or one already in the list, is ignored, so adding it twice neither
            // duplicates it nor registers its vertices again. Otherwise every polygon, triangle
            // and face inside is linked to this object and has its corners swapped before the
            // solid itself is stored.
            if (s == null)
            {
                return;
            }
            if (!Geometry.Solids.Contains(s))
            {
                foreach (Face f in s.FaceList)
                {
                    foreach (Polygon p in f.PolygonList)
                    {
                        AddVerticesToOctree(p);
                        p.Object3D = this;
                    }
                    foreach (Triangle t in f.TriangleList)
                    {
                        AddVerticesToOctree(t);
                        t.Object3D = this;
                    }
                    f.Object3D = this;
                }
                Geometry.Solids.Add(s);
                s.Object3D = this;
                ResetAllTrianglesList();
                ResetAllPolygonsList();
            }
        }

        /// <summary>
        /// Adds a new face
        /// </summary>
        public void Add(IFace f)
        {
            Add(f as Face);
        }

        /// <summary>
        /// Adds a new face
        /// </summary>
        public void Add(Face f)
        {
            // Null and duplicate faces are ignored, as in Add(Solid). Here triangles are
            // registered before polygons, the reverse of the solid path, and each gets its
            // Object3D link set to this object.
            if (f == null)
            {
                return;
            }
            if (!Geometry.Faces.Contains(f))
            {
                foreach (Triangle t in f.TriangleList)
                {
                    AddVerticesToOctree(t);
                    t.Object3D = this;
                }
                foreach (Polygon p in f.PolygonList)
                {
                    AddVerticesToOctree(p);
                    p.Object3D = this;
                }
                Geometry.Faces.Add(f);
                f.Object3D = this;
                ResetAllTrianglesList();
                ResetAllPolygonsList();
            }
        }

        /// <summary>
        /// Fetches triangles with same planes
        /// </summary>
        /// <returns>The iterator of triangles</returns>
        public List<List<Triangle>> GetTessellatedFaces()
        {
            // Groups loose triangles by plane. A triangle joins the first existing group whose key
            // plane has an equal normal and a D value within Eps.Point; otherwise it starts a new
            // group. Groups keep the order in which they were first seen. Each top-level polygon
            // then adds its tessellation as one more group, with no plane matching.
            Dictionary<Plane, List<Triangle>> planeFaceMap = new Dictionary<Plane, List<Triangle>>();
            List<List<Triangle>> faceList = new List<List<Triangle>>();
            // ReSharper disable once RedundantDelegateCreation
            foreach (Triangle t in Geometry.Triangles)
            {
                List<Triangle> faceVal = null;
                Plane p1 = t.GetPlane();

                // Planes match by tolerance in a linear scan; the dictionary only holds each
                // group's key plane. Example: equal normals with D values 1.0 and 1.0 plus half of
                // Eps.Point land in the same group.
                foreach (KeyValuePair<Plane, List<Triangle>> pair in planeFaceMap)
                {
                    Plane p2 = pair.Key;
                    if (p1.N.IsEqual(p2.N) && Math.Abs(p1.D - p2.D) < Eps.Point)
                    {
                        faceVal = pair.Value;
                        break;
                    }
                }
                if (faceVal == null)
                {
                    faceVal = new List<Triangle>();
                    planeFaceMap.Add(p1, faceVal);
                    faceList.Add(faceVal);
                }
                faceVal.Add(t);
            }
            // Each tessellation is copied into its own list by ToList, so callers can change the
            // groups without touching the polygons.
            foreach (QuariNex.Components.CPI.IPolygon poly in Geometry.Polygons)
            {
                Polygon p = poly as Polygon;
                // ReSharper disable once RedundantDelegateCreation
                faceList.Add(p.TessellationAsList.ToList());
            }
            return faceList;
        }

        /// <summary>
        /// Tessellates all polygons
        /// </summary>
        /// <param name="errorList">List of error messages. Can be null</param>
        public void TessellatePolygons(List<string> errorList)
        {
            // The cache is reset before retessellating because AllTriangles includes tessellation
            // triangles. Only top-level polygons are processed, and errorList may be null.
            ResetAllTrianglesList();
            foreach (QuariNex.Components.CPI.IPolygon poly in Geometry.Polygons)
            {
                Polygon p = poly as Polygon;
                p.UpdateTessellation(errorList);
            }
        }

        /// <summary>
        /// Tessellates all polygons
        /// </summary>
        public void TessellatePolygons()
        {
            TessellatePolygons(null);
        }

        public bool IsPointCollection()
        {
            // True only for an object that has vertices but no triangles, polygons, faces or
            // solids of its own. An object with nothing at all returns false.
            if (Vertices.Count() == 0)
            {
                return false;
            }
            if (TriangleList.Count() > 0)
            {
                return false;
            }
            if (PolygonList.Count() > 0)
            {
                return false;
            }
            if (FaceList.Count() > 0)
            {
                return false;
            }
            if (SolidList.Count() > 0)
            {
                return false;
            }
            return true;
        }

        public bool HasOpenPolygonsOrChains()
        {
            // A top-level polygon counts as open if its type is Chain, or if its first and last
            // points differ under the != operator. Faces, both direct and inside solids, answer
            // through Face.HasOpenPolygonsOrChains. The search stops at the first open element
            // found.
            foreach (Polygon polygon in PolygonList)
            {
                if (polygon.Type == EPolylineType.Chain)
                {
                    return true;
                }
                else 
                {
                    if (polygon.GetPoint(0) != polygon.GetPoint(polygon.Length - 1))
                    {
                        return true;
                    }
                }
            }
            foreach (Face face in FaceList)
            {
                if(face.HasOpenPolygonsOrChains())
                {
                    return true;
                }
            }
            foreach (Solid solid in SolidList)
            {
                foreach (Face face in solid.Faces)
                {
                    if(face.HasOpenPolygonsOrChains())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches all polygons and checks their tessellation
        /// BIM.visual returns polygons inside of face as well, are used in triangle list as well
        /// </summary>
        public void CompleteTessellation(double epsTessellation, List<string> errorList)
        {
            // Runs the single-polygon check on top-level polygons, then on each direct face, then
            // on each solid face. Polygons to drop are collected and removed only after each loop
            // ends, because removing from a collection while enumerating it would break the
            // enumeration.
            List<Polygon> deletionList = new List<Polygon>();
            // ReSharper disable once RedundantDelegateCreation
            foreach (QuariNex.Components.CPI.IPolygon poly in Geometry.Polygons)
            {
                CompleteTessellationForSinglePolygon(poly, null, epsTessellation, deletionList, errorList);
            }
            // Remove also clears the polygon's Object3D link and resets both caches.
            foreach (Polygon poly in deletionList)
            {
                Remove(poly);
            }
            deletionList.Clear();
            // ReSharper disable once RedundantDelegateCreation
            foreach (IFace face in Geometry.Faces)
            {
                foreach (QuariNex.Components.CPI.IPolygon poly in face.Polygons)
                {
                    CompleteTessellationForSinglePolygon(poly, face, epsTessellation, deletionList, errorList);
                }
                // Removal happens per face, and the deletion list is cleared afterwards so the
                // next face starts empty.
                foreach (Polygon poly in deletionList)
                {
                    Face f = face as Face;
                    f.Remove(poly);
                }
                deletionList.Clear();
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (ISolid solid in Geometry.Solids)
            {
                foreach (IFace face in solid.Faces)
                {
                    foreach (QuariNex.Components.CPI.IPolygon poly in face.Polygons)
                    {
                        CompleteTessellationForSinglePolygon(poly, face, epsTessellation, deletionList, errorList);
                    }
                    foreach (Polygon poly in deletionList)
                    {
                        Face f = face as Face;
                        f.Remove(poly);
                    }
                    deletionList.Clear();
                }
            }
        }

        /// <summary>
        /// Handles a situation where a polygons appears in polygon list and as well in tessellated faces -> code is intentionally not refactored as it might be extended later
        /// </summary>
        public void CompleteTessellationForSinglePolygon(QuariNex.Components.CPI.IPolygon poly, IFace face, double epsTessellation, List<Polygon> polygonsToBeDeleted, List<string> errorList)
        {
            // The triangle cache is reset first, because every branch can change tessellations or
            // loose triangles. A polygon without a tessellation just gets one built and is not
            // checked further.
            ResetAllTrianglesList();
            Polygon p = poly as Polygon;
            if (p.Tessellation == null || p.TrianglesCount == 0)
            {
                p.UpdateTessellation(errorList);
                return;
            }
            // Ok and Chain keep the polygon unchanged. Any other result means the tessellation
            // cannot stand in for the polygon, so its triangles move into the object's loose
            // triangles when face is null, or into the face, and the polygon is marked for the
            // caller to delete.
            EPolygonConsistency tes = p.DoConsistencyCheck(epsTessellation);
            switch (tes)
            {
                // if structured in the form of a chain and to be inserted as face... 
                case EPolygonConsistency.Ok:
                case EPolygonConsistency.Chain:
                break;
                default:
                // tessellation cannot be used; simply use triangles instead of polygon ...
                foreach (Triangle tri in p.Tessellation)
                {
                    if (face == null)
                    {
                        Geometry.Triangles.Add(tri);
                    }
                    else
                    {
                        face.Add(tri);
                    }
                }
                polygonsToBeDeleted.Add(p);

                // NotPlanar gets its own message; every other failing result gets the general
                // inconsistency text. Nothing is recorded when errorList is null.
                string text = String.Empty;
                if (tes == EPolygonConsistency.NotPlanar)
                {
                    text = Resources.Components_TXT_TessellationNotPlanar;
                }
                else
                {
                    text = Resources.Components_TXT_TessellationIsInconsistent;
                }

                if (errorList != null)
                {
                    errorList.Add(text);
                }
                break;
            }
        }
        
        /// <summary>
        /// Corrects all normals
        /// </summary>
        public void CorrectNormals()
        {
            // With solids, each solid is corrected on its own vertices, its faces' polygons, their
            // tessellation triangles and the faces' own triangles, so separate bodies do not
            // affect each other. Without solids, the whole object is corrected using the cached
            // AllPolygons and AllTriangles.
            if(Geometry.Solids.Count != 0)
            {
                foreach (Solid solid in Geometry.Solids)
                {
                    List<Polygon> polygons = new List<Polygon>();
                    List<Triangle> triangles = new List<Triangle>(); 
                    foreach (Face f in solid.FaceList)
                    {
                       polygons.AddRange(f.PolygonList);

                       foreach (Polygon p in f.PolygonList)
                       {
                          triangles.AddRange(p.TessellationAsList);
                       }
                       triangles.AddRange(f.TriangleList);
                    }
                    CorrectNormals(solid.Vertices(), polygons, triangles);
                }
            }
            else
            {
                CorrectNormals(Geometry.Vertices.AsList(), AllPolygons(), AllTriangles());
            }
        }

        private void CorrectNormals(IEnumerable<Point> vertices, List<Polygon> polygons, List<Triangle> triangles)
        {
            // An empty vertex set returns at once. Otherwise the bounding-box center of the
            // vertices serves as the inside reference, and the vertex farthest from it is the hull
            // point where orientation is fixed.
            if (vertices.Count() == 0)
            {
                return;
            }
            Vector3 refDirection;
            Point refPoint;
            BoundingBox bb = new BoundingBox();
            foreach (Point p in vertices)
            {
                bb.Add(p);
            }
            Point bbCenter = bb.Center;
            if (GetReferenceDirectionAndPoint(vertices, bbCenter, out refDirection, out refPoint))
            {
                // The map starts empty. CorrectNormalsOfAllPolygonsAndTriangles fills it on its
                // first pass and reuses it in its recursive passes.
                Dictionary<Point, List<IPolygon>> map = new Dictionary<Point, List<IPolygon>>();
                CorrectNormalsOfAllPolygonsAndTriangles(polygons, triangles, vertices, refDirection, refPoint, map);
            }
        }

        /// <summary>
        /// Validates the object
        /// </summary>
        public override bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
        {
            // &= does not short-circuit, so the RefID check still runs and reports into context
            // when base validation has already failed. The result is true only if both pass.
            bool isValid = true;
            isValid = base.IsValid(context);
            isValid &= CpiValidator.ValidateProperty(this, "RefID", RefID, 128, true, context);

            return isValid;
        }


        /// <summary>
        /// Copies the whole object using a deep copy
        /// </summary>
        public void CopyFrom(IObject3D obj)
        {
            // Clears this object, then adds copies of each source element through the Add
            // overloads so their vertices are registered here; the source is read as Object3D.
            // OBBs are copied only when the source has them; otherwise this object keeps its
            // current OptOBB and OptOBBxy.
            ClearGeometry();
            Object3D o3e = obj as Object3D;
            foreach (Triangle t in o3e.TriangleList)
            {
                Triangle newT = new Triangle(t);
                Add(newT);
            }
            foreach (Polygon p in o3e.PolygonList)
            {
                Polygon newP = new Polygon(p, true);
                Add(newP);
            }
            foreach (Face f in o3e.FaceList)
            {
                Face newF = new Face();
                newF.CopyFrom(f);
                Add(newF);
            }
            foreach (Solid solid in o3e.SolidList)
            {
                Solid newS = new Solid();
                newS.CopyFrom(solid);
                Add(newS);
            }
            if (o3e.OptOBB != null)
            {
                OOBB optOBB = new OOBB();
                optOBB.CopyFrom(o3e.OptOBB as OOBB);
                OptOBB = optOBB;
            }
            if (o3e.OptOBBxy != null)
            {
                OOBBxy optOBBxy = new OOBBxy();
                optOBBxy.CopyFrom(o3e.OptOBBxy as OOBBxy);
                OptOBBxy = optOBBxy;
            }
        }

        /// <summary>
        /// Same copy as CopyFrom without the OBB step, so this object's OptOBB and OptOBBxy stay as
        /// they are.
        /// </summary>
        public void CopyGeometryFrom(IObject3D obj)
        {
            ClearGeometry();
            Object3D o3e = obj as Object3D;
            foreach (Triangle t in o3e.TriangleList)
            {
                Triangle newT = new Triangle(t);
                Add(newT);
            }
            foreach (Polygon p in o3e.PolygonList)
            {
                Polygon newP = new Polygon(p, true);
                Add(newP);
            }
            foreach (Face f in o3e.FaceList)
            {
                Face newF = new Face();
                newF.CopyFrom(f);
                Add(newF);
            }
            foreach (Solid solid in o3e.SolidList)
            {
                Solid newS = new Solid();
                newS.CopyFrom(solid);
                Add(newS);
            }
        }

        /// <summary>
        /// Takes the geometry through ShiftGeometry, then copies material, Negative flag and
        /// geometry type by field. Material's original-material tracking is therefore not updated.
        /// </summary>
        public void ShiftContent(Object3D obj)
        {
            ShiftGeometry(obj);
            _material = obj._material;
            _negative = obj._negative;
            _geometryType = obj._geometryType;
        }
        /// <summary>
        /// Caches and boxes are reset before the swap so no element of the old geometry remains in
        /// them. The source's Geometry and OBBs are then assigned to this object, and it is marked
        /// not deleted without going through the Deleted setter.
        /// </summary>
        public void ShiftGeometry(Object3D obj)
        {
            ResetGeometricHelpData();
            base.Geometry = obj.Geometry;
            OptOBB = obj.OptOBB;
            OptOBBxy = obj.OptOBBxy;
            _deleted = false;
        }

        /// <summary>
        /// Compares two volume estimates. One is the 3D OBB's volume from the lengths of its three
        /// axis vectors; the other is the XY OBB's base area from its two planar axis lengths times
        /// its height. Returns true when they differ by more than dTolerance percent of the 3D
        /// volume. Example: vol3d 10, vol2d 11 and dTolerance 5 give a limit of 0.5, below the
        /// difference of 1, so the result is true.
        /// </summary>
        public bool CheckSlope(double dTolerance)
        {
            double p = Util.Geometry3D.Common.Distance(0, 0, 0, OptOBB.Axis1.X, OptOBB.Axis1.Y, OptOBB.Axis1.Z);
            double q = Util.Geometry3D.Common.Distance(0, 0, 0, OptOBB.Axis2.X, OptOBB.Axis2.Y, OptOBB.Axis2.Z);
            double r = Util.Geometry3D.Common.Distance(0, 0, 0, OptOBB.Axis3.X, OptOBB.Axis3.Y, OptOBB.Axis3.Z);
            double vol3d = p * q * r;

            p = Util.Geometry2D.Common.Distance(0, 0, OptOBBxy.Axis1.X, OptOBBxy.Axis1.Y);
            q = Util.Geometry2D.Common.Distance(0, 0, OptOBBxy.Axis2.X, OptOBBxy.Axis2.Y);
            double area2d = p * q;
            double vol2d = area2d * OptOBBxy.Height;

            double diff = Math.Abs(vol2d - vol3d);

            if ((vol3d * dTolerance / 100) < diff)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Fetches the list of all openings
        /// </summary>
        /// <returns>Iterator of matching objects</returns>
        public List<Object3D> GetOpenings()
        {
            // A negative object never has openings. For a positive object the parent Container
            // looks them up by this object's ID. A missing parent or a null answer becomes an
            // empty list, so callers never get null.
            List<Object3D> negatives = null;
            if (!Negative)
            {
                Container parent = Parent as Container;
                if (parent != null)
                {
                    negatives = parent.FindOpenings(ID);
                }
            }
            if (negatives == null)
            {
                negatives = new List<Object3D>();
            }
            return negatives;
        }

        /// <summary>
        /// Fetches the list of all openings without removed openings
        /// </summary>
        /// <returns>Iterator of matching objects</returns>
        public List<Object3D> GetOpeningsWithoutRemoved(List<ICpiObject> removedOpenings)
        {
            // Same lookup as GetOpenings, then drops each listed opening that is an Object3D.
            // List.Remove uses default equality, and entries of other ICpiObject types are
            // skipped.
            List<Object3D> negatives = null;
            if (!Negative)
            {
                Container parent = Parent as Container;
                if (parent != null)
                {
                    negatives = parent.FindOpenings(ID);
                }
            }
            if (negatives == null)
            {
                negatives = new List<Object3D>();
            }
            // remove all removedOpenings
            if (removedOpenings != null)
            {
                foreach (ICpiObject o in removedOpenings)
                {
                    Object3D cpiOpening = o as Object3D;
                    if (cpiOpening != null)
                    {
                        negatives.Remove(cpiOpening);
                    }
                }
            }
            return negatives;
        }

        /// <summary>
        /// Merges all triangles of positive objects with all negative objects
        /// </summary>
        /// <returns>Error code (0 == success,
        /// -1 == no negatives found,
        /// -2 == object is negative or one of the negatives could not be cut)</returns>
        public long MergeWithOpenings()
        {
            // A negative object returns -2 before any lookup. Otherwise all openings found through
            // the parent go to the private overload, whose -1 or -2 is passed back unchanged.
            if (Negative)
            {
                return -2;  // object is negative
            }
            // search for all negatives belonging to this positive object
            IEnumerable<Object3D> negatives = GetOpenings();
            // do geometry cut
            return MergeWithOpenings(negatives);
        }

        /// <summary>
        /// Creates a deep copy from the object and merges it with the lastet negative elements
        /// </summary>
        /// <returns>Object3D copy</returns>
        public Object3D MergeCopyWithOpenings(HashSet<string> removedOpenings)
        {
            // Works on a deep copy with the same ID, name and unit, so this object stays
            // unchanged. Openings are still found through this object's Parent, since the copy has
            // none. Openings whose IDs are in removedOpenings are left out. The merge's error code
            // is not returned, so a failed cut shows only as a copy that was rolled back to the
            // uncut geometry.
            Object3D temp = new Object3D(ID, Name, Unit);
            temp.CopyFrom(this);
            // search for all negatives belonging to this positive object
            List<Object3D> negatives = GetOpenings();
            if (removedOpenings != null)
            {
                // finalOpenings is filled first and trimmed on its own, so the list being
                // enumerated is not changed inside its own loop.
                List<Object3D> finalOpenings = new List<Object3D>();
                finalOpenings.AddRange(negatives);
                foreach (Object3D negative in negatives)
                {
                    if (removedOpenings.Contains(negative.ID))
                    {
                        finalOpenings.Remove(negative);
                    }
                }
                temp.MergeWithOpenings(finalOpenings);
            }
            else
            {
                temp.MergeWithOpenings(negatives);
            }
            return temp;
        }

        /// <summary>
        /// Merges all triangles of positive objects with part of all negative objects,
        /// the negatives that are found in the negativeIDs list
        /// </summary>
        /// <returns>Error code (0 == success,
        /// -2 == object is negative,
        /// -3 == no negative IDs given,
        /// -4 == no negatives are linked to the object or the cut failed)</returns>
        public long MergeWithOpenings(List<string> negativeIDs)
        {
            // negativeIDs must not be null. An empty list returns -3 before any lookup.
            if (Negative)
            {
                return -2;  // object is negative
            }
            if (negativeIDs.Count == 0)
            {
                return -3;  // no negative objects given
            }
            // search for all negatives belonging to this positive object
            IEnumerable<Object3D> negatives = GetOpenings();

            // Deferred LINQ filter by ID. The private overload enumerates it when it counts and
            // loops over the openings.
            IEnumerable<Object3D> neg2 = negatives.Where (item => negativeIDs.Contains(item.ID));
            // do geometry cut
            long err = MergeWithOpenings(neg2);
            // Every non-zero result, including -1 when no opening matches the IDs, is reported as
            // -4.
            if (err != 0)
            {
                return -4;
            }
            return 0;
        }

        /// <summary>
        /// Merges all triangles of positive objects with all negative objects
        /// </summary>
        /// <returns>Error code (0 == success,
        /// -1 == no negatives given,
        /// -2 == one negative is not cutable)</returns>
        private long MergeWithOpenings(IEnumerable<Object3D> negatives)
        {
            // No openings returns -1 without touching the geometry. Otherwise the positive
            // geometry is indexed once and each negative is cut in order. The first failure
            // restores the whole object from a copy taken beforehand and stops with -2, which also
            // undoes earlier successful cuts.
            if (negatives.Count() == 0)
            {
                return -1;  // done
            }
            // prepare octree for geometry cut
            double eps = Eps.Point;
            // Lookups keyed by position: triangle centers to triangles, tessellation-triangle
            // centers to their polygons, face-triangle centers to faces, and corners shifted along
            // the triangle normal to faces. All use Eps.Point as tolerance.
            Util.Geometry3D.Octree<RelatedPoint<Triangle>> octTriangles = new Util.Geometry3D.Octree<RelatedPoint<Triangle>>(eps, 6);
            Util.Geometry3D.Octree<RelatedPoint<Polygon>>  octPolygons  = new Util.Geometry3D.Octree<RelatedPoint<Polygon>>(eps, 6);
            Util.Geometry3D.Octree<RelatedPoint<Face>>     octFaces     = new Util.Geometry3D.Octree<RelatedPoint<Face>>(eps, 6);
            Util.Geometry3D.Octree<RelatedPoint<Face>>     octPlanes    = new Util.Geometry3D.Octree<RelatedPoint<Face>>(eps, 6);
            // fill octree
            BuildOctreeForAllTriangles(ref octTriangles, ref octPolygons, ref octFaces, ref octPlanes);
            // create octree
            Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPoints = new Util.Geometry3D.Octree<RelatedPoint<FaceContainer>>(eps, 6);
            // fill octree
            BuildOctreeOfPointFaceRelation(octPoints);
            // create octree
            Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges = new Util.Geometry3D.Octree<RelatedPoint<FaceContainer>>(eps, 6);
            // fill octree
            BuildOctreeOfEdgeRelation(ref octEdges);
            // create a copy of the positive object in case of rollback later
            Object3D orgCopy = new Object3D(ID, Name, Unit);
            // The rollback copy is taken after indexing but before any cut. CopyFrom(orgCopy)
            // later clears this object and rebuilds it from the copy, OBBs included.
            orgCopy.CopyFrom(this);
            long err = 0;
            foreach (IObject3D iobj in negatives)
            {
                // do geometry cut
                long temp = UnionNegative(iobj, ref octTriangles, ref octPolygons, ref octFaces, ref octPlanes, octPoints, octEdges);
                if (temp != 0)
                {
                    CopyFrom(orgCopy);
                    err = -2;
                    break;
                }
            }
            // The four indices that were passed by ref are emptied once the cut is done; the point
            // and edge octrees are locals of this method.
            octTriangles.Clear();
            octPolygons.Clear();
            octFaces.Clear();
            octPlanes.Clear();
            return err;
        }

        /// <summary>
        /// Checks whether the original object matches to an OBB
        /// </summary>
        /// <param name="optOBB">OBB reference object</param>
        /// <param name="epsDistance">Epsilon val for distances</param>
        /// <param name="epsAngle">Epsilon val for angles in rad</param>
        /// <returns>-1 == object is NOT similar to a cuboid; 0 == object is similar to a cuboid because nothing
        /// is missing; 1 == object is similar to a cuboid because it is mainly missing</returns>
        public int IsCuboidLike(Object3D optOBB, double epsDistance, double epsAngle)
        {
            // set weight on each category
            double wRelAreaToOBB = 1;
            // Combines four scores with weights 1, 1, 3 and 1: area coverage, inner area, parallel
            // polygons from CheckAmountOfPerpFaces, and vertex agreement. The third score counts
            // three times as much as each of the others.
            double wRelAreaInsideToAll = 1;
            double wAmountOfPerpFaces = 3;
            double wVertexProperties = 1;
            // value of each category
            double valueRelAreaToOBB = wRelAreaToOBB * CheckRelativeAreaToOBB(optOBB, epsDistance);
            double valueRelAreaInsideToAll = wRelAreaInsideToAll * CheckRelativeAreaInsideToAll(optOBB, epsDistance);
            double valueAmountOfPerpFaces = wAmountOfPerpFaces * CheckAmountOfPerpFaces(optOBB, epsDistance);
            double valueVertexProperties = wVertexProperties * CheckVertexProperties(optOBB, epsDistance);

            // The inner-area ratio enters as 1 minus its value, and the sum is divided by the
            // weight total of 6. Example: scores 1, 0, 1 and 1 give (1 + 1 + 3 + 1) / 6 = 1, so 0
            // is returned; 0.8, 0.2, 0.5 and 0.7 give (0.8 + 0.8 + 1.5 + 0.7) / 6, about 0.63, so
            // 1 is returned.
            double val = 1.0 / (wRelAreaToOBB + wRelAreaInsideToAll + wAmountOfPerpFaces + wVertexProperties) *
                          (valueRelAreaToOBB + (1 - valueRelAreaInsideToAll) + valueAmountOfPerpFaces + valueVertexProperties);

            // Only an exact score of 1 maps to 0. Scores from 0.6 up to just below 1 map to 1, and
            // everything lower maps to -1.
            if (val == 1)
            {
                return 0;
            }
            if (val >= 0.6)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Applies a transformation on the whole object with a rotation order x, y, z
        /// </summary>
        /// <param name="translation">Translation vector in [m]</param>
        /// <param name="angle">Angle in [rad]</param>
        /// <param name="axis">Rotation axis, representating a normalized direction vector</param>
        public void Transform(Vector3 translation, double angle, Vector3 axis)
        {
            // Does nothing for an object without vertices. Each stored vertex is rotated first and
            // translated second. A zero angle or null axis skips the rotation, and a null
            // translation skips the shift; the OBBs below follow the same order.
            if (VerticesCount != 0)
            {
               foreach (IVertex iv in Vertices)
                {
                    Vertex v = iv as Vertex;
                    if (v != null)
                    {
                        // rotate
                        if (angle != 0 && axis != null)
                        {
                            v.Rotate(angle, axis, false);
                        }
                        // translate
                        if (translation != null)
                        {
                            v.Translate(translation);
                        }
                    }
                }
                // Coordinates changed in place, so Rebuild registers every corner again and
                // ResetGeometricHelpData drops planes, boxes and caches computed from the old
                // positions.
                Rebuild();
                ResetGeometricHelpData();
                if (OptOBB != null)
                {
                    // Only the origin is translated. The three axes are rotated with the flag set
                    // to true and never translated, so the code treats them as direction vectors.
                    Vertex origin = OptOBB.Origin as Vertex;
                    Vertex axis1 = OptOBB.Axis1 as Vertex;
                    Vertex axis2 = OptOBB.Axis2 as Vertex;
                    Vertex axis3 = OptOBB.Axis3 as Vertex;
                    // rotate
                    if (angle != 0 && axis != null)
                    {
                        origin.Rotate(angle, axis, false);
                        axis1.Rotate(angle, axis, true);
                        axis2.Rotate(angle, axis, true);
                        axis3.Rotate(angle, axis, true);
                    }
                    // translate
                    if (translation != null)
                    {
                        origin.Translate(translation);
                    }
                }
                if (OptOBBxy != null)
                {
                    // The XY box's axes are copied into temporary vertices with Z set to 0,
                    // rotated, and only their X and Y are written back; any Z that the rotation
                    // produces is dropped. Its origin is rotated and translated like the 3D box's
                    // origin.
                    Vertex origin = OptOBBxy.Origin as Vertex;
                    Vertex axis1 = new Vertex();
                    axis1.X = OptOBBxy.Axis1.X;
                    axis1.Y = OptOBBxy.Axis1.Y;
                    axis1.Z = 0;
                    Vertex axis2 = new Vertex();
                    axis2.X = OptOBBxy.Axis2.X;
                    axis2.Y = OptOBBxy.Axis2.Y;
                    axis2.Z = 0;
                    // rotate
                    if (angle != 0 && axis != null)
                    {
                        origin.Rotate(angle, axis, false);
                        axis1.Rotate(angle, axis, true);
                        axis2.Rotate(angle, axis, true);

                        OptOBBxy.Axis1.X = axis1.X;
                        OptOBBxy.Axis1.Y = axis1.Y;

                        OptOBBxy.Axis2.X = axis2.X;
                        OptOBBxy.Axis2.Y = axis2.Y;
                    }
                    // translate
                    if (translation != null)
                    {
                        origin.Translate(translation);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the geometry for normalization in units
        /// </summary>
        /// <param name="currentUnit">data geometry unit</param>
        /// <param name="rotationMatrix">rotation matrix. In general this tranformation matrix is created for all objects from the first object only.
        /// If it is null, no rotaion will be done</param>
        /// <param name="translationVector">Translation vector. In general this transformation is created for all objects from the first object only.
        /// If it is null, no translation will be done</param>
        public void NormalizeGeometry(EUnit currentUnit, AMatrix rotationMatrix, Point translationVector)
        {
            // Runs when the data is not in the base unit, or when a rotation or translation is
            // given. Every vertex is first converted to the base unit, then rotated by
            // rotationMatrix and shifted by translationVector, so the translation must be given in
            // the base unit. ClearVertices with the base unit and Rebuild then refill the vertex
            // store from the moved corners.
            if (currentUnit != QuariNex.Components.Model.CPI.Core.BaseUnit || rotationMatrix != null || translationVector != null)
            {
                var vertices = Vertices;
                foreach (IVertex v in vertices)
                {
                    Common.ConvertToBaseUnit(v as Vertex, currentUnit);
                }

                // rotate & move (each if it is set)
                if (rotationMatrix != null || translationVector != null)
                {
                    foreach (IVertex iv in vertices)
                    {
                        Point v = iv as Point;
                        if (v != null)
                        {
                            // Each vertex is overwritten in place through CopyFrom, so every
                            // element that refers to this vertex object moves with it.
                            Point rotated = rotationMatrix != null ? Util.Geometry3D.Common.TransformPoint(v, rotationMatrix) : v;
                            v.CopyFrom(translationVector != null ? rotated + translationVector : rotated);
                        }
                    }
                }

                ClearVertices(QuariNex.Components.Model.CPI.Core.BaseUnit);

                Rebuild();
            }
        }
        public bool HasCurvedElements()
        {
            // Only solids are asked. Loose triangles, polygons and direct faces are never reported
            // as curved here.
            foreach (Solid solid in Solids)
            {
                if (solid.IsCurved())
                {
                    return true;
                }
            }
            return false;
        }

        public int GetNumberOfCurvedFaces()
        {
            // Counts all outline polygons that GetAllSurfaces yields for solid faces at tolerance
            // Eps.Angle, whether or not they are curved.
            double angle = Eps.Angle;
            List<Polygon> surfaceList = GetAllSurfaces(angle);
            return surfaceList.Count;
        }

        /// <summary>
        /// Creates faces by normal angles in degree
        /// </summary>
        /// <returns>The iterator of faces</returns>
        public static List<Face> CreateFacesByAngle(HashSet<Triangle> triangleSet, double angle)
        {
            // create face container
            List<Face> faceList = new List<Face>();
            // max angle from flat surface
            double cosAngle = Math.Cos(angle);
            // cosAngle limits how far a neighbour's normal may turn from the current triangle's
            // normal; angle goes straight into Math.Cos, so it is read in radians. cosAngle01 is
            // cos(π/90), a 2-degree limit used to flag a face as curved.
            double cosAngle01 = Math.Cos(Math.PI / 90);
            // stack container
            Stack<Triangle> returnStack = new Stack<Triangle>();
            // Edge midpoints index the triangles, so two triangles that share an edge meet at the
            // same key. Neighbours are found this way without any separate topology structure.
            Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges = new Util.Geometry3D.Octree<RelatedPoint<FaceContainer>>(Eps.Point, 6);
            foreach (Triangle triangle in triangleSet)
            {
                BuildOctreeForEdgePosition(triangle, ref octEdges);
            }
            // Consumes triangleSet. Each pass takes any remaining triangle as seed and grows a
            // face by depth-first search over shared edges, so the set is empty on return and
            // every triangle has been placed in a face.
            while (triangleSet.Count > 0)
            {
                Face newFace = new Face(EFaceShape.Plain);
                faceList.Add(newFace);
                Triangle firstTriangle = triangleSet.First();
                returnStack.Clear();
                returnStack.Push(firstTriangle);
                bool isCurved = false;
                Vector3 refNormal = null;
                while (returnStack.Count > 0)
                {
                    Triangle curTriangle = returnStack.Pop();
                    newFace.Add(curTriangle);
                    triangleSet.Remove(curTriangle);
                    Vector3 curNormal = curTriangle.CalcNormal();
                    if (refNormal == null)
                    {
                        refNormal = curNormal;
                    }
                    Point p0 = curTriangle.GetPoint(0);
                    Point p1 = curTriangle.GetPoint(1);
                    Point p2 = curTriangle.GetPoint(2);
                    Point edge01 = new Point((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2, (p0.Z + p1.Z) / 2);
                    Point edge12 = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
                    Point edge02 = new Point((p0.X + p2.X) / 2, (p0.Y + p2.Y) / 2, (p0.Z + p2.Z) / 2);
                    RelatedPoint<FaceContainer> res01 = octEdges.Find(edge01);
                    RelatedPoint<FaceContainer> res12 = octEdges.Find(edge12);
                    RelatedPoint<FaceContainer> res02 = octEdges.Find(edge02);
                    List<Triangle> neighbourList = new List<Triangle>();
                    neighbourList.AddRange(res01.RelatedData.GetTriangles());
                    neighbourList.AddRange(res12.RelatedData.GetTriangles());
                    neighbourList.AddRange(res02.RelatedData.GetTriangles());
                    foreach (Triangle triangle in neighbourList)
                    {
                        if (triangle != curTriangle && triangleSet.Contains(triangle))
                        {
                            Vector3 neighbourNormal = triangle.CalcNormal();
                            double val = curNormal.DotProduct(neighbourNormal);
                            // The absolute value ignores the normal's sign, so triangles with
                            // reversed winding still join. Example with angle π/18: cosAngle is
                            // about 0.985, so a neighbour turned by 5 degrees (dot about 0.996)
                            // joins and one turned by 15 degrees (about 0.966) does not.
                            if (Math.Abs(val) > cosAngle)
                            {
                                returnStack.Push(triangle);
                                if (!isCurved)
                                {
                                    double val2 = refNormal.DotProduct(neighbourNormal);
                                    // Curvature is measured against the seed triangle's normal,
                                    // not the current one, so a chain of small turns adds up. Once
                                    // any accepted neighbour differs from the seed by more than 2
                                    // degrees, the face becomes Curved.
                                    if (Math.Abs(val2) < cosAngle01)
                                    {
                                        isCurved = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (isCurved)
                {
                   newFace.Shape = EFaceShape.Curved;
                }
            }
            return faceList;
        }

        /// <summary>
        /// Creates faces by normal angles in degree
        /// </summary>
        /// <returns>The iterator of faces</returns>
        public static List<Face> CreateFacesByComparing(List<Face> faceInfoModelA, HashSet<Triangle> triangleSet)
        {
            // Groups triangleSet into faces guided by faceInfoModelA. Only A's planar faces are
            // used, each reduced to an enlarged bounding box and one normal. A triangle is kept
            // only if all three corners lie in such a box and its normal matches that box's normal
            // up to sign; kept triangles are then grouped across shared edges. Triangles set aside
            // are returned to triangleSet at the end, so afterwards the set holds only unmatched
            // triangles.
            List<Face> faceList = new List<Face>();
            const double epsLengthExpansion = 0.0004;
            double epsVectorDiff = Eps.CosAngle;
            // calculate bounding boxes from instream planar faces
            List<KeyValuePair<BoundingBox, Vector3>> boundingBoxesFromPlanes = new List<KeyValuePair<BoundingBox, Vector3>>(faceInfoModelA.Count);
            foreach (Face face in faceInfoModelA)
            {
                // Non-planar and curved faces of A produce no box, so triangles near them can only
                // be matched through another face's box.
                if(IsPlanarFace(face))
                {
                    Util.Geometry3D.Octree vertexOctree = new Util.Geometry3D.Octree(Eps.Point, 6);
                    Vector3 faceNormal = null;
                    foreach (ITriangle triangle in face.Triangles)
                    {
                       for (int instNo = 0; instNo < 3; instNo++)
                        {
                           vertexOctree.Insert(triangle[instNo] as QuariNex.Components.Util.Geometry3D.Point);
                        }
                        // The face normal comes from the first triangle. Polygons supply it only
                        // when the face has no triangles, using their first three vertices, and
                        // only for polygons with more than three points.
                        if (faceNormal == null)
                        {
                            faceNormal = (triangle as QuariNex.Components.Util.Geometry3D.Triangle).CalcNormal();
                        }
                    }
                    foreach (QuariNex.Components.CPI.IPolygon polygon in face.Polygons)
                    {
                        for (int instNo = 0; instNo < polygon.Length; instNo++)
                        {
                            vertexOctree.Insert(polygon.Vertex(instNo) as QuariNex.Components.Util.Geometry3D.Point);
                        }
                        if (faceNormal == null && polygon.Length > 3)
                        {
                           var t = new Triangle(polygon.Vertex(0), polygon.Vertex(1), polygon.Vertex(2));
                            faceNormal = t.CalcNormal();
                        }
                    }
                    BoundingBox boundingBox = new BoundingBox();
                    vertexOctree.CalculateBoundingBox(boundingBox);
                    // The box is enlarged so that triangles on the face plane, where the box is
                    // flat, still test as inside.
                    IncreaseBoundingBox(boundingBox);
                    boundingBoxesFromPlanes.Add(new KeyValuePair<BoundingBox, Vector3>(boundingBox, faceNormal));
                }
            }
            // Without any planar face in A nothing can be matched, so triangleSet is left
            // untouched and the list comes back empty.
            if (boundingBoxesFromPlanes.Count <= 0)
            {
                return faceList;
            }
            // fill triangleSet with faces which are inside One of the boundingBoxes from Face with more than 3 vertices
            Dictionary<Triangle, BoundingBox> triangleBoundingBoxMap = new Dictionary<Triangle, BoundingBox>(triangleSet.Count);
            Dictionary<Triangle, Vector3> triangleNormalMap = new Dictionary<Triangle, Vector3>(triangleSet.Count);
            List<Triangle> trianglesToBeRemoved = new List<Triangle>(triangleSet.Count);
            foreach (Triangle triangle in triangleSet)
            {
                Vector3 normal = triangle.CalcNormal();
                Vector3 invertedNormal = new Vector3(-normal.X, -normal.Y, -normal.Z);
                bool isInside = false;
                foreach (KeyValuePair<BoundingBox, Vector3> pair in boundingBoxesFromPlanes)
                {
                    // The first box that contains all three corners and has a matching normal
                    // wins. The triangle is then tied to that box's normal, which drives the
                    // grouping below instead of the triangle's own normal.
                    if (pair.Key.IsInside(triangle.GetPoint(0)) && pair.Key.IsInside(triangle.GetPoint(1)) && pair.Key.IsInside(triangle.GetPoint(2)))
                    {
                        if (pair.Value.IsEqual(normal, epsLengthExpansion) || pair.Value.IsEqual(invertedNormal, epsLengthExpansion))
                        {
                            triangleBoundingBoxMap.Add(triangle, pair.Key);
                            triangleNormalMap.Add(triangle, pair.Value);
                            isInside = true;
                            break;
                        }
                    }
                }
                if (!isInside)
                {
                    trianglesToBeRemoved.Add(triangle);
                }
            }
            // remove unnecessary triangles
            foreach (Triangle t in trianglesToBeRemoved)
            {
                triangleSet.Remove(t);
            }
            // create face using triangles ...
            Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges = new Util.Geometry3D.Octree<RelatedPoint<FaceContainer>>(Eps.Point, 6);
            foreach (Triangle triangle in triangleSet)
            {
                // The edge octree is built only from the kept triangles, so every neighbour found
                // below has an entry in triangleNormalMap.
                BuildOctreeForEdgePosition(triangle, ref octEdges);
            }
            Stack<Triangle> returnStack = new Stack<Triangle>();
            while (triangleSet.Count > 0)
            {
                Face newFace = new Face(EFaceShape.Plain);
                faceList.Add(newFace);
                Triangle firstTriangle = triangleSet.First();
                returnStack.Clear();
                returnStack.Push(firstTriangle);
                while (returnStack.Count > 0)
                {
                    Triangle curTriangle = returnStack.Pop();
                    newFace.Add(curTriangle);
                    triangleSet.Remove(curTriangle);
                    Vector3 curNormal = triangleNormalMap[curTriangle];
                    Point p0 = curTriangle.GetPoint(0);
                    Point p1 = curTriangle.GetPoint(1);
                    Point p2 = curTriangle.GetPoint(2);
                    Point edge01 = new Point((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2, (p0.Z + p1.Z) / 2);
                    Point edge12 = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
                    Point edge02 = new Point((p0.X + p2.X) / 2, (p0.Y + p2.Y) / 2, (p0.Z + p2.Z) / 2);
                    RelatedPoint<FaceContainer> res01 = octEdges.Find(edge01);
                    RelatedPoint<FaceContainer> res12 = octEdges.Find(edge12);
                    RelatedPoint<FaceContainer> res02 = octEdges.Find(edge02);
                    List<Triangle> neighbourList = new List<Triangle>();
                    neighbourList.AddRange(res01.RelatedData.GetTriangles());
                    neighbourList.AddRange(res12.RelatedData.GetTriangles());
                    neighbourList.AddRange(res02.RelatedData.GetTriangles());
                    foreach (Triangle triangle in neighbourList)
                    {
                        if (triangle != curTriangle && triangleSet.Contains(triangle))
                        {
                            Vector3 neighbourNormal = triangleNormalMap[triangle];
                            // Neighbours join when their assigned normals are parallel up to sign,
                            // measured as 1 minus the absolute dot product against Eps.CosAngle.
                            // Example: a dot product of -0.9999 gives 0.0001, which joins whenever
                            // Eps.CosAngle is larger.
                            double val = Math.Abs(1 - (Math.Abs(curNormal.DotProduct(neighbourNormal))));
                            if (val < epsVectorDiff)
                            {
                                returnStack.Push(triangle);
                            }
                        }
                    }
                }
            }
           // ...and add the ones cut before
            foreach (Triangle t in trianglesToBeRemoved)
            {
                // Only the triangles rejected earlier are put back; the grouped ones were removed
                // from the set during the search.
                triangleSet.Add(t);
            }
            return faceList;
        }

        private static bool IsPlanarFace(Face face)
        {
            // A face counts as planar only if its shape is Plain, every triangle normal equals the
            // first one or its negation, and every polygon is planar within Eps.Point. A Plain
            // face with no triangles and no polygons passes.
            if (face.Shape != EFaceShape.Plain)
            {
                return false;
            }
            Vector3 refNormal = null;
            bool isPlanar = true;
            foreach (Triangle triangle in face.TriangleList)
            {
                if (refNormal == null)
                {
                    refNormal = triangle.CalcNormal();
                }
                else
                {
                    Vector3 curNormal = triangle.CalcNormal();
                    Vector3 curNormalMult = new Vector3(curNormal.X * -1, curNormal.Y * -1, curNormal.Z * -1);
                    if (!refNormal.IsEqual(curNormal) && !refNormal.IsEqual(curNormalMult))
                    {
                        isPlanar = false;
                        break;
                    }
                }
            }
            foreach (Polygon polygon in face.PolygonList)
            {
                if (polygon.IsPlanar(Eps.Point) == false)
                {
                    isPlanar = false;
                    break;
                }
            }
            return isPlanar;
        }

        /// <summary>
        /// Added as trial-and-error method to increase robustness
        /// </summary>
        /// <param name="boundingBox"></param>
        private static void IncreaseBoundingBox(BoundingBox boundingBox)
        {
            // Each axis grows on both sides by one thirtieth of its extent, and by at least
            // Eps.Point. Example: X from 0 to 3 gives an increment of 0.1 and a range of -0.1 to
            // 3.1; a flat Z range of 0 still grows by Eps.Point each way.
            double incX = Math.Abs(boundingBox.maxX - boundingBox.minX) / 30; 
            double incY = Math.Abs(boundingBox.maxY - boundingBox.minY) / 30;
            double incZ = Math.Abs(boundingBox.maxZ - boundingBox.minZ) / 30;
            if (incX < Eps.Point)
            {
                incX = Eps.Point;
            }
            if (incY < Eps.Point)
            {
                incY = Eps.Point;
            }
            if (incZ < Eps.Point)
            {
                incZ = Eps.Point;
            }
            boundingBox.maxX = boundingBox.maxX + incX;
            boundingBox.minX = boundingBox.minX - incX; 
            boundingBox.maxY = boundingBox.maxY + incY;
            boundingBox.minY = boundingBox.minY - incY;
            boundingBox.maxZ = boundingBox.maxZ + incZ;
            boundingBox.minZ = boundingBox.minZ - incZ;
        }

        /// <summary>
        /// Checks rel. area of this.polygons to Obb.polygons
        /// </summary>
        /// <returns>order of magnitude</returns>
        private double CheckRelativeAreaToOBB(Object3D optOBB, double epsDistance)
        {
            // Ratio of the area of object polygons that IsSubset places within an OBB polygon to
            // the OBB's total polygon area. An object polygon counts once for each OBB polygon it
            // fits, so the sum can count one polygon several times. Both sides use AllPolygons, so
            // face and solid polygons are included.
            double value = 0;
            double totalObbArea = 0;
            double totalObjectAreaFittingObb = 0;

            foreach (Polygon obbPolygon in optOBB.AllPolygons())
            {
                // measure total obb area
                totalObbArea += obbPolygon.CalcArea();
                // measure total obj area fitting within obb
                foreach (Polygon objPolygon in AllPolygons())
                {
                    if (objPolygon.IsSubset(obbPolygon, epsDistance))
                    {
                        totalObjectAreaFittingObb += objPolygon.CalcArea();
                    }
                }
            }
            // Example: OBB polygons with a total area of 24 and fitting object polygons with 18
            // give 0.75.
            value = totalObjectAreaFittingObb / totalObbArea;
            return value;
        }

        /// <summary>
        /// Checks rel. area of this.polygons that do not fit Obb.polygons to the object area not fitting this.polygons
        /// </summary>
        /// <returns>order of magnitude</returns>
        private double CheckRelativeAreaInsideToAll(Object3D optOBB, double epsDistance)
        {
            double value = 0;

            // Denominator: all loose triangle area plus the area of every polygon in AllPolygons.
            // Numerator: loose triangle area plus the area of polygons that fit no top-level OBB
            // polygon. IsCuboidLike uses 1 minus this ratio.
            double totalObjAreaWithInnerTriangles = 0;
            double totalObjAreaWithoutInnerTriangles = 0;

            // calculate area of all inner triangles which do not fit to any obb polygon
            foreach (Triangle objTriangle in Geometry.Triangles)
            {
                totalObjAreaWithInnerTriangles += objTriangle.Area();
                totalObjAreaWithoutInnerTriangles += objTriangle.Area();
            }

            bool fitsToObb;
            // calculate area of all polygons which do not fit to any obb polygon
            foreach (Polygon objPolygon in AllPolygons())
            {
                totalObjAreaWithInnerTriangles += objPolygon.CalcArea();
                fitsToObb = false;
                foreach (Polygon obbPolygon in optOBB.PolygonList)
                {
                    if (objPolygon.IsSubset(obbPolygon, epsDistance))
                    {
                        fitsToObb = true;
                    }
                }
                if (fitsToObb == false)
                {
                    totalObjAreaWithoutInnerTriangles += objPolygon.CalcArea();
                }
            }

            // Example: no loose triangles and polygon area 10, of which 2 fit no OBB polygon, give
            // 0.2, which adds 0.8 to the cuboid score. A total area of zero gives 0.
            if (totalObjAreaWithInnerTriangles != 0)
            {
                value = totalObjAreaWithoutInnerTriangles / totalObjAreaWithInnerTriangles;
            }
            return value;
        }

        /// <summary>
        /// Checks amount of Obj.polys that are perpendicular to Obb.polys
        /// </summary>
        /// <returns>order of magnitude</returns>
        private double CheckAmountOfPerpFaces(Object3D optOBB, double epsDistance)
        {
            double value = 0;

            // The denominator counts the same polygons the loop walks: top-level, face and solid
            // ones.
            int totalObjectPolygons = AllPolygons().Count;
            // Counts the polygons that are parallel to at least one top-level OBB polygon under
            // IsParallel with epsDistance, and separately compares tessellation triangles with all
            // triangles in AllTriangles.
            int totalParallelObjectAndObbPolygons = 0;
            double totalObjectTessellationTriangles = AllTriangles().Count;
            double totalObjectTessellationTrianglesFittingObb = 0;
            double weight = 0;

            foreach (Polygon objPolygon in AllPolygons())
            {
                // This sum runs over every polygon, not only the parallel ones, so weight is the
                // share of AllTriangles that comes from polygon tessellations.
                totalObjectTessellationTrianglesFittingObb += objPolygon.Tessellation.Count();
                foreach (Polygon obbPolygon in optOBB.PolygonList)
                {
                    if (objPolygon.IsParallel(obbPolygon, epsDistance))
                    {
                        // count only parallel polygons once 
                        totalParallelObjectAndObbPolygons++;
                        break;
                    }
                }
            }

            if (totalObjectTessellationTriangles != 0)
            {
                weight = totalObjectTessellationTrianglesFittingObb / totalObjectTessellationTriangles;
            }

            // Example: 4 of 6 polygons parallel, with all 12 of 12 triangles coming from
            // tessellations, gives 4/6 times 1, about 0.67, which IsCuboidLike weights by 3. With
            // no parallel polygon the result stays 0.
            if (totalParallelObjectAndObbPolygons != 0)
            {
                value = ((double)totalParallelObjectAndObbPolygons / totalObjectPolygons) * weight;
            }
            return value;
        }

        /// <summary>
        /// Checks accordance of obj. vertices and obb. vertices
        /// </summary>
        /// <returns>order of magnitude</returns>
        private double CheckVertexProperties(Object3D optOBB, double epsDistance)
        {
            // valOne counts pairs of OBB and object vertices that are equal within epsDistance,
            // tested in both argument orders. valTwo counts object vertices that are not outside
            // at least one top-level OBB polygon.
            double valOne = 0;
            double valTwo = 0;
            foreach (Vertex obbVertex in optOBB.Vertices)
            {
                foreach (Vertex objVertex in Vertices)
                {
                    if (obbVertex.IsEqual(objVertex, epsDistance) || objVertex.IsEqual(obbVertex, epsDistance))
                    {
                        valOne++;
                    }
                }
            }
            foreach (Vertex objVertex in Vertices)
            {
                foreach (Polygon obbPolygon in optOBB.PolygonList)
                {
                    EShapeClassification x = obbPolygon.IsInside(objVertex.ToVector3(), epsDistance);
                    if (x != EShapeClassification.Outside)
                    {
                        valTwo++;
                        break;
                    }
                }
            }

            // valOne is divided by a fixed 8 and valTwo by the object's vertex count, and the two
            // are averaged. Example: 8 matching pairs and 9 of 10 vertices inside give (0.9 + 1) /
            // 2 = 0.95.
            return ((valTwo / Vertices.Count()) + (valOne / 8)) / 2;
        }

        private void AddVerticesToOctree(Polygon p)
        {
            // An empty polygon is left alone. Each outline point is replaced by the vertex
            // AddVertex returns. A closed outline, whose last point equals its first, skips the
            // last slot and then puts the first point object there, so the outline stays closed
            // with the same object. Example: 5 points with p[4] == p[0] register p[0] to p[3] and
            // set p[4] = p[0].
            int vertexCount = p.PointsCount;
            if (vertexCount == 0)
            {
                return;
            }
            int loopTo = vertexCount;
            bool isClosed = p[0] == p[vertexCount - 1];
            if (isClosed)
            {
                loopTo = vertexCount - 1;
            }
            int i;
            for (i = 0; i < loopTo; i++)
            {
                p[i] = AddVertex(p[i]);
            }
            if (isClosed)
            {
                p[vertexCount - 1] = p[0];
            }
            // An open outline of type Line gets its first point appended, so every stored Line
            // ends closed.
            if (p.Type == EPolylineType.Line && p[0] != p[vertexCount - 1])
            {
                p.AppendVertex(p[0]);
            }
            // Tessellation triangle corners also go through AddVertex, so outline and fill use the
            // stored vertices.
            foreach (ITriangle cpiTriangle in p.Tessellation)
            {
                Triangle t = cpiTriangle as Triangle;
                for (i = 0; i < 3; i++)
                {
                    t[i] = AddVertex(t[i] as Vertex);
                }
            }
        }

        private void AddVerticesToOctree(Triangle t)
        {
            // Replaces each of the three corners with the vertex AddVertex returns for it.
            for (int i = 0; i < 3; i++)
            {
                t[i] = AddVertex(t[i] as Vertex);
            }
        }

        public bool CheckNormalDirection()
        {
            // With solids, each solid is checked on its own vertices and triangles, and the first
            // failing solid returns false. Without solids, the object's vertices and AllTriangles
            // are checked together.
            if (Geometry.Solids.Count > 0)
            {
                foreach (Solid solid in Geometry.Solids)
                {
                   List<Triangle> allTriangles = solid.AllTriangles();
                    bool isValidNormalDirection = CheckNormalDirection(solid.Vertices(), allTriangles);
                    if (!isValidNormalDirection)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return CheckNormalDirection(Geometry.Vertices.AsList(), AllTriangles());
            }
        }

        private bool CheckNormalDirection(IEnumerable<Point> vertices, List<Triangle> allTriangles)
        {
            // No vertices counts as valid. Otherwise orientation is tested at two extreme
            // vertices, first the one farthest from the bounding-box center and then the one
            // farthest from that point; both must pass.
            if (vertices.Count() == 0)
            {
                return true;
            }
            Vector3 refDirection;
            Point refPoint;
            BoundingBox bb = new BoundingBox();
            foreach (Point p in vertices)
            {
                bb.Add(p);
            }
            Point bbCenter = bb.Center;
            if (GetReferenceDirectionAndPoint(vertices, bbCenter, out refDirection, out refPoint))
            {
                // Only triangles are mapped here, including polygon tessellations from
                // AllTriangles; GetReferencePolygon considers only Triangle entries in any case.
                Dictionary<Point, List<IPolygon>> map = new Dictionary<Point, List<IPolygon>>();
                // get the aggregation of points and related polygon and triangles
                GetPointTriangleRelationship(allTriangles, map);
                bool isNormalDirValid = CheckNormalDirectionAtReferencePoint(refDirection, refPoint, map);
                // ref point with furthermost point from the bounding box center is OK, so we don't have to compare all distances with the new BB center
                if(isNormalDirValid && GetOppositeReferenceDirectionAndPoint(vertices, bbCenter, out refDirection, ref refPoint))
                {
                    return CheckNormalDirectionAtReferencePoint(refDirection, refPoint, map);
                }
                return false;
            }
            return false;
        }

        private bool CheckNormalDirectionAtReferencePoint(Vector3 refDirection, Point refPoint, Dictionary<Point, List<IPolygon>> map)
        {
            List<IPolygon> polygonList;
            // The reference point must be a key of the map, that is, a corner of some triangle.
            // The direction is first replaced by the outward mean of the edges that meet there,
            // and then a triangle at that corner must pass the normal-direction test.
            if (map.TryGetValue(refPoint, out polygonList) && polygonList.Count>0)
            {
                AdjustReferenceDirection(polygonList, refPoint, ref refDirection);

                IPolygon refPolygon = null;
                GetReferencePolygon(polygonList, refDirection, refPoint, true, out refPolygon);
                if(refPolygon != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool GetReferenceDirectionAndPoint(IEnumerable<Point> vertices, Point bbCenter, out Vector3 referenceDirection, out Point referencePoint)
        {
            // Picks the vertex farthest from bbCenter, keeping the first one on ties, and returns
            // the unit vector from the center to it. No vertex lies farther out, so that point is
            // on the hull and the vector points out of the body there.
            bool result = false;
            referenceDirection = null;
            referencePoint = null;
            if (vertices.Count() == 0)
            {
                return result;
            }
            // find ref point
            referencePoint = vertices.ElementAt(0);
            if (referencePoint != null)
            {
                double distance;
                double curDistance = bbCenter.Distance(referencePoint);
                foreach (Point p in vertices)
                {
                    distance = bbCenter.Distance(p);
                    if (distance > curDistance)
                    {
                        curDistance = distance;
                        referencePoint = p;
                    }
                }

                // find ref direction
                referenceDirection = new Vector3();
                referenceDirection[0] = referencePoint.X - bbCenter.X;
                referenceDirection[1] = referencePoint.Y - bbCenter.Y;
                referenceDirection[2] = referencePoint.Z - bbCenter.Z;
                referenceDirection.Normalize();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Pi/2 normal deviation ==> check if e.g. the normal of the ref point is opposite to the ref polygon normal
        /// </summary>
        /// <param name="vertices">Point cloud</param>
        /// <param name="bbCenter">Center of the bounding box</param>
        /// <param name="referenceDirection">ref direction</param>
        /// <param name="referencePoint">ref point</param>
        /// <returns></returns>
        private static bool GetOppositeReferenceDirectionAndPoint(IEnumerable<Point> vertices, Point bbCenter, out Vector3 referenceDirection, ref Point referencePoint)
        {
            // Picks the vertex farthest from the current reference point, excluding that point by
            // the != operator, and writes it back through the ref parameter. The new direction
            // again runs from bbCenter to the chosen vertex. Returns false when there is no other
            // vertex.
            bool result = false;
            referenceDirection = null;
            // check whether referencePoint is valid
            if (referencePoint == null)
            {
                return result;
            }
            if (vertices.Count() == 0)
            {
                return result;
            }
            Point nextReferencePoint = null;
            double distance;
            double nextDistance = double.MinValue;
            foreach (Point p in vertices)
            {
                if (p != referencePoint)
                {
                    distance = referencePoint.Distance(p);
                    if (distance > nextDistance)
                    {
                        nextDistance = distance;
                        nextReferencePoint = p;
                    }
                }
            }
            if (nextReferencePoint != null)
            {
                if (nextReferencePoint != referencePoint)
                {
                    referencePoint = nextReferencePoint;
                    // find ref direction
                    referenceDirection = new Vector3();
                    referenceDirection[0] = referencePoint.X - bbCenter.X;
                    referenceDirection[1] = referencePoint.Y - bbCenter.Y;
                    referenceDirection[2] = referencePoint.Z - bbCenter.Z;
                    referenceDirection.Normalize();
                    return true;
                }
            }
            return result;
        }

        private void AdjustReferenceDirection(List<IPolygon> polygonList, Point referencePoint, ref Vector3 referenceDirection)
        {
            // For each polygon that contains the reference point, collects the unit vectors along
            // its two edges at that point; the negated mean of these points away from the body.
            // Example: at a cube corner with edges along -X, -Y and -Z, the result is (1,1,1)
            // normalized, about (0.577, 0.577, 0.577).
            List<Vector3> edgeDirections = new List<Vector3>();
            foreach (IPolygon ipolygon in polygonList)
            {
                int c = ipolygon.PointsCount;
                for (int i = 0; i < c; i++)
                {
                    Point tempP = ipolygon.GetPoint(i);
                    if (tempP == referencePoint)
                    {
                        // Neighbouring indices wrap around: for index 0 of a 3-point triangle the
                        // previous index is (0 - 1 + 3) % 3 = 2 and the next is 1.
                        Point temp = ipolygon.GetPoint((i - 1 + c) % c);
                        Vector3 temp1 = new Vector3((temp.X - (tempP).X), (temp.Y - (tempP).Y), (temp.Z - (tempP).Z));
                        temp1.Normalize();
                        edgeDirections.Add(temp1);
                        Point temp2 = ipolygon.GetPoint((i + 1) % c);
                        Vector3 temp3 = new Vector3((temp2.X - (tempP).X), (temp2.Y - (tempP).Y), (temp2.Z - (tempP).Z));
                        temp3.Normalize();
                        edgeDirections.Add(temp3);
                        break;
                    }
                }
            }
            Vector3 mean = new Vector3();
            foreach (Vector3 vec in edgeDirections)
            {
                mean += vec;
            }
            mean = mean.Multiply_(-1.0 / edgeDirections.Count);
            mean.Normalize();
            // When the edge vectors cancel out, the mean is a null vector and the original
            // direction is kept.
            if (!mean.IsNullVector())
            {
                referenceDirection = mean;
            }
        }

        private int GetReferencePolygon(List<IPolygon> polygonList, Vector3 refDirection, Point refPoint, bool checkNormalDirection, out IPolygon refPolygon)
        {
            // Returns 0 with the chosen triangle, or 1 with null when nothing qualifies or an
            // input is missing or empty. Only Triangle entries are considered. For each triangle
            // at refPoint, the bisector of its two edges there is compared with refDirection, and
            // the triangle with the largest dot product whose normal passes the test wins.
            refPolygon = null;
            if (polygonList.Count == 0 || refDirection == null || refPoint == null)
            {
                return 1;
            }
            double prod;
            double maxProd = double.MinValue;
            Vector3 faceDir = new Vector3();
            foreach (IPolygon polygon in polygonList)
            {
                if (polygon is Triangle)
                {
                    int c = polygon.PointsCount;
                    for (int i = 0; i < c; i++)
                    {
                        Point tempP = polygon.GetPoint(i);
                        if (tempP == refPoint)
                        {
                            Point temp = polygon.GetPoint((i - 1 + c) % c);
                            Point temp2 = polygon.GetPoint((i + 1) % c);
                            // A triangle with repeated corner objects at refPoint has no usable
                            // bisector and is skipped.
                            if (temp != tempP && temp2 != tempP && temp != temp2)
                            {
                                Vector3 temp1 = new Vector3((temp.X - (tempP).X), (temp.Y - (tempP).Y), (temp.Z - (tempP).Z));
                                temp1.Normalize();
                                Vector3 temp3 = new Vector3((temp2.X - (tempP).X), (temp2.Y - (tempP).Y), (temp2.Z - (tempP).Z));
                                temp3.Normalize();
                                // faceDir is the normalized average of the two edge unit vectors,
                                // which is the bisector pointing into the triangle from the
                                // corner.
                                faceDir = temp1 + temp3;
                                faceDir = faceDir.Multiply_(0.5);
                                faceDir.Normalize();
                                if (!faceDir.IsNullVector())
                                {
                                    prod = faceDir.DotProduct(refDirection);
                                    if (prod > maxProd)
                                    {
                                        Vector3 faceNormal = polygon.CalcNormal();
                                        if (faceNormal != null)
                                        {
                                            double pdot = refDirection.DotProduct(faceNormal);
                                            // With checkNormalDirection set, the normal needs only
                                            // a dot product of at least -Eps.CosAngle with the
                                            // direction, so any normal that is not nearly opposite
                                            // to it passes. Without it, the normal must be nearly
                                            // parallel or antiparallel, with absolute dot product
                                            // at least Eps.CosAngle, so that its sign can be
                                            // judged afterwards.
                                            if (checkNormalDirection)
                                            {
                                                if (pdot >= -Eps.CosAngle)
                                                {
                                                    maxProd = prod;
                                                    refPolygon = polygon;
                                                }
                                            }
                                            else if (Math.Abs(pdot) >= Eps.CosAngle)
                                            {
                                                maxProd = prod;
                                                refPolygon = polygon;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (refPolygon == null)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Correct the Normals of all Polygons and Triangles
        /// </summary>
        /// <param name="polygons"></param>
        /// <param name="triangles"></param>
        /// <param name="vertices"></param>
        /// <param name="direction"></param>
        /// <param name="maxPoint"></param>
        private void CorrectNormalsOfAllPolygonsAndTriangles(List<Polygon> polygons, List<Triangle> triangles, IEnumerable<Point> vertices, Vector3 direction, Point maxPoint, Dictionary<Point, List<IPolygon>> map)
        {
            // Repairs orientation in passes. If every polygon passes the consistency check, the
            // map from points to their polygons and triangles is built once and shared by all
            // passes. A reference element at the hull point is turned to face outward, and that
            // orientation spreads across shared edges; a recursive pass from a new hull point
            // handles whatever the spread did not reach.
            bool allOK = true; // e.g. The check that all polys are closed and all triangles have 3 vertices
            if (VerticesCount > 0)
            {
                if (polygons.Count > 0 || triangles.Count > 0)
                {
                    foreach (Polygon p in polygons)
                    {
                        // Any polygon that is not Ok under the Eps.Point check stops the whole
                        // correction before anything is flipped.
                        if (p.DoConsistencyCheck(Eps.Point) != EPolygonConsistency.Ok)
                        {
                            allOK = false;
                            break;
                        }
                    }
                    if (allOK)
                    {
                        // An empty map means this is the first pass; recursive passes reuse the
                        // map as earlier passes have thinned it.
                        if (map.Count == 0)
                        {
                            GetPointPolygonAndTriangleRelations(polygons, triangles, map);
                        }
                        List<IPolygon> polygonList;
                        if (map.TryGetValue(maxPoint, out polygonList) && polygonList.Count>0)
                        {
                            // The reference point must be a mapped corner; otherwise this pass,
                            // and with it all further passes, ends here.
                            AdjustReferenceDirection(polygonList, maxPoint, ref direction);

                            double prod = 0.0;
                            IPolygon refPolygon = null;
                            Vector3 refPolygonNormal = null;
                            // Without the sign test, any triangle whose normal is nearly parallel
                            // or antiparallel to the direction can be chosen. A normal whose
                            // absolute dot product is still below Eps.CosAngle is discarded, so no
                            // flip is decided from it.
                            GetReferencePolygon(polygonList, direction, maxPoint, false, out refPolygon);
                            if (refPolygon != null)
                            {
                                refPolygonNormal = refPolygon.CalcNormal();
                                if(refPolygonNormal != null)
                                {
                                    prod = direction.DotProduct(refPolygonNormal);
                                    if (Math.Abs(prod) < Eps.CosAngle)
                                    {
                                        refPolygonNormal = null;
                                    }
                                }
                            }
                            // Fallback: walk the elements at the point and take the first with a
                            // usable normal. If none qualifies, the loop ends on the last one, and
                            // its normal and product are used for the flip decision below.
                            if(refPolygon == null)
                            {
                                foreach (IPolygon poly in polygonList)
                                {
                                    refPolygon = poly;
                                    refPolygonNormal = refPolygon.CalcNormal();
                                    prod = refPolygonNormal != null ? direction.DotProduct(refPolygonNormal) : 0.0;
                                    if (refPolygonNormal != null && Math.Abs(prod) >= Eps.CosAngle)
                                    {
                                        break;
                                    }
                                }
                            }
                            // flip normal
                            if (refPolygonNormal!=null && prod < 0)
                            {
                                // A negative product means the reference element faces into the
                                // body, so its vertex order is reversed. This one orientation is
                                // then spread to the neighbours.
                                FlipNormal(refPolygon);
                            }
                            // correct normals of all neighborhood
                            List<IPolygon> neighbourList = new List<IPolygon>();
                            HashSet<IPolygon> processedPolygons = new HashSet<IPolygon>();
                            Dictionary<Point, HashSet<Point>> ambiguousEdges = new Dictionary<Point, HashSet<Point>>();
                            // Breadth-first over a plain list: SeedPolygon processes the head and
                            // may append neighbours, and the head is removed afterwards.
                            SeedPolygon(refPolygon, map, neighbourList, processedPolygons, ambiguousEdges);
                            while (neighbourList.Count > 0)
                            {
                                SeedPolygon(neighbourList[0], map, neighbourList, processedPolygons, ambiguousEdges);
                                neighbourList.RemoveAt(0);
                            }
                            // SeedPolygon removes processed elements from the map lists, so the
                            // lists that are still non-empty mark points of elements the spread
                            // did not reach, such as a separate shell.
                            List<Point> verticesWithoutNeighbours = new List<Point>();
                            List<Point> verticesWithNeighbours = new List<Point>();
                            foreach (KeyValuePair<Point, List<IPolygon>> pair in map)
                            {
                                List<IPolygon> polyList = pair.Value;
                                Point p = pair.Key;
                                if (polyList.Count == 0)
                                {
                                    verticesWithoutNeighbours.Add(p);
                                }
                                else
                                {
                                    foreach (IPolygon poly in polyList)
                                    {
                                        for (int i = 0; i < poly.PointsCount; i++)
                                        {
                                            verticesWithNeighbours.Add(poly.GetPoint(i));
                                        }
                                    }
                                }
                            }
                            // proceed until no vertices are left or until size of vertices w.o neighbours equals total vertices
                            if (verticesWithNeighbours.Count > 0)
                            {
                                // remove all not used elements from map
                                foreach (Point p in verticesWithoutNeighbours)
                                {
                                    // Points with empty lists are dropped so the next pass looks
                                    // only at unreached elements. The recursion stops once no
                                    // point with remaining elements is left.
                                    map.Remove(p);
                                }
                                BoundingBox bb = new BoundingBox();
                                foreach (Point p in verticesWithNeighbours)
                                {
                                    bb.Add(p);
                                }
                                Vector3 newReferenceDirection;
                                Point newReferencePoint;
                                // The new hull point is chosen among the points of unreached
                                // elements, measured from their own bounding-box center.
                                bool getResult = GetReferenceDirectionAndPoint(verticesWithNeighbours, bb.Center, out newReferenceDirection, out newReferencePoint);
                                if (getResult)
                                {
                                    // The recursive pass finds the map non-empty and reuses it, so
                                    // elements already processed are not visited again.
                                    CorrectNormalsOfAllPolygonsAndTriangles(polygons, triangles, vertices, newReferenceDirection, newReferencePoint, map);
                                }
                            }
                            // else we are done the polygon/triangle has got the same normal direction as the most outest one
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Corrects the normal direction of all tessellations of planar polygons
        /// </summary>
        private void CorrectNormalsOfAllPolygonTesselations()
        {
            // For each top-level polygon, a tessellation triangle keeps its winding if it contains
            // at least one outline edge in the outline's own direction (ContainsEdgeWithDirection
            // above 0); otherwise its vertex order is reversed. A closed outline drops its
            // repeated end point first, so the wrap-around edge from j to (j + 1) % size is not
            // zero-length.
            if (VerticesCount > 0)
            {
                int i = 0; // current index
                bool flipNormals = false; // checker

                // ReSharper disable once HeapView.PossibleBoxingAllocation
                // ReSharper disable once RedundantDelegateCreation
                foreach (Polygon polygon in this.Geometry.Polygons)
                {
                    // ReSharper disable once RedundantDelegateCreation
                    IEnumerable<Triangle> tessellation = polygon.TessellationAsList;

                    // set the number of points in the pts array where each point is defined by 3 float values
                    int size = polygon.PointsCount;
                    size = (size > 1) && (polygon.GetPoint(0) == polygon.GetPoint(size - 1)) ? size - 1 : size;

                    // ReSharper disable once HeapView.PossibleBoxingAllocation
                    foreach (Triangle tri in tessellation)
                    {
                        flipNormals = true;

                        // consistency check of triangle and polygon normal direction 
                        for (int j = 0; j < size; j++)
                        {
                            i = tri.ContainsEdgeWithDirection(polygon.GetPoint(j), polygon.GetPoint((j + 1) % size));
                            if (i > 0)
                            {
                                flipNormals = false;
                            }
                        }
                        if (flipNormals)
                        {
                            FlipNormal(tri);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the relationship between Point - IPolygon
        /// </summary>
        /// <param name="polygonList"></param>
        /// <param name="triangleList"></param>
        /// <param name="map"></param>
        private static void GetPointPolygonAndTriangleRelations(IEnumerable<Polygon> polygonList, IEnumerable<Triangle> triangleList, Dictionary<Point, List<IPolygon>> map)
        {
            // write polygons, triangles and their points into a Dictionary<Point, List<IPolygon>> for easier manipulation
            GetPointPolygonRelationship(polygonList, map);
            // Polygons are entered before triangles, so at each point the polygon entries come
            // before the triangle entries.
            GetPointTriangleRelationship(triangleList, map);
        }

        /// <summary>
        /// Get the relationship between Point - IPolygon
        /// </summary>
        /// <param name="triangleList"></param>
        /// <param name="map"></param>
        public static void GetPointTriangleRelationship(IEnumerable<Triangle> triangleList, Dictionary<Point, List<IPolygon>> map)
        {
            // write triangles and their points into a Dictionary<Point, List<IPolygon>> without double values for easier manipulation
            foreach (Triangle t in triangleList)
            {
                // Each corner of each triangle adds the triangle to that point's list, so a
                // triangle appears once per corner. Points are matched by the dictionary's key
                // equality for Point.
                for (int i = 0; i < 3; i++)
                {
                    Point p = t.Points[i];
                    List<IPolygon> polyList;
                    if (!map.TryGetValue(p, out polyList))
                    {
                        polyList = new List<IPolygon>();
                        map.Add(p, polyList);
                    }
                    polyList.Add(t);
                }
            }
        }

        /// <summary>
        /// Get the relationship between Point - IPolygon
        /// </summary>
        /// <param name="polygonList"></param>
        /// <param name="map"></param>
        public static void GetPointPolygonRelationship(IEnumerable<Polygon> polygonList, Dictionary<Point, List<IPolygon>> map)
        {
            // write polygons and their points into a Dictionary<Point, List<IPolygon>> without double values for easier manipulation
            foreach (Polygon p in polygonList)
            {
                // Every outline point adds the polygon, so an outline stored with its closing
                // point repeated is listed twice under that point.
                foreach (Point pnt in p.Points)
                {
                    List<IPolygon> polyList;
                    if (!map.TryGetValue(pnt, out polyList))
                    {
                        polyList = new List<IPolygon>();
                        map.Add(pnt, polyList);
                    }
                    polyList.Add(p);
                }
            }
        }

        private void FlipNormal(IPolygon polygon)
        {
            // Reverses the winding while keeping index 0 in place, by swapping i with count - i; a
            // repeated closing point is left out of the count. Example: a triangle (count 3) swaps
            // 1 and 2, and a closed square stored as 5 points has count 4 and swaps 1 and 3.
            int count = polygon.PointsCount;
            count = (count > 1) && (polygon.GetPoint(0) == polygon.GetPoint(count - 1)) ? count - 1 : count;
            int swapCount = (count - 1) / 2;
            for (int i = 1; i <= swapCount; i++)
            {
                SwapVertices(polygon, i, count - i);
            }
        }

        private void SwapVertices(IPolygon polygon, int index1, int index2)
        {
            polygon.SwapPoints(index1, index2);
        }

        private void SeedPolygon(IPolygon polygon, Dictionary<Point, List<IPolygon>> map, List<IPolygon> neighbourList, HashSet<IPolygon> processedPolygons, Dictionary<Point, HashSet<Point>> ambiguousEdges)
        {
            // Each element is processed once. Before its neighbours are examined, it is removed
            // from every map list at its points, with the while loop removing duplicate entries
            // too, so it can never come up as a neighbour again.
            if (!processedPolygons.Contains(polygon))
            {
                processedPolygons.Add(polygon);
                int count = polygon.PointsCount;
                count = (count > 1) && (polygon.GetPoint(0) == polygon.GetPoint(count - 1)) ? count - 1 : count;
                for (int i = 0; i < count; i++)
                {
                    List<IPolygon> tempL;
                    if (map.TryGetValue(polygon.GetPoint(i), out tempL))
                    {
                        while (tempL.Remove(polygon)) ;
                    }
                }
                SeedNeighbours(polygon, map, neighbourList, ambiguousEdges);
            }
        }

        private void SeedNeighbours(IPolygon polygon, Dictionary<Point, List<IPolygon>> map, List<IPolygon> neighbourList, Dictionary<Point, HashSet<Point>> ambiguousEdges)
        {
            // For each edge of the element, finds unprocessed elements at the edge's start point
            // that also contain the edge. Neighbours with consistent winding traverse a shared
            // edge in opposite directions, so one running the same way is flipped. A tessellation
            // triangle shares its polygon's direction instead, so the rule is inverted for such a
            // pair. Every neighbour found is queued.
            int count = polygon.PointsCount;
            count = (count > 1) && (polygon.GetPoint(0) == polygon.GetPoint(count - 1)) ? count - 1 : count;
            for (int i = 0; i < count; i++)
            {
                List<IPolygon> tempL;
                if (map.TryGetValue(polygon.GetPoint(i), out tempL))
                {
                    Point p1 = polygon.GetPoint(i);
                    // (i + 1) % count wraps the last edge back to the first point.
                    Point p2 = polygon.GetPoint((i + 1) % count);
                    // check if contained in any polygonList
                    // ReSharper disable once HeapView.PossibleBoxingAllocation
                    Dictionary<IPolygon, bool> polyList = GetPolygonsAtEdge(tempL, p1, p2, ambiguousEdges);
                    if (polyList != null)
                    {
                        foreach (KeyValuePair<IPolygon, bool> val in polyList)
                        {
                            IPolygon neighbour = val.Key;
                            bool sameEdgeDir = val.Value;
                            if (neighbour != polygon)
                            {
                                if (sameEdgeDir) // neighbor edge has same direction; so flip
                                {
                                    // Between a polygon and its own tessellation triangle, the
                                    // same direction already means consistent winding, so there is
                                    // no flip.
                                    if (!IsTessellationTriangle(polygon, neighbour))
                                    {
                                        FlipNormal(neighbour);
                                    }
                                    neighbourList.Add(neighbour);
                                }
                                else
                                {
                                    // An opposite direction between a polygon and its own
                                    // tessellation triangle means the triangle is reversed, so it
                                    // is flipped.
                                    if (IsTessellationTriangle(polygon, neighbour))
                                    {
                                        FlipNormal(neighbour);
                                    }
                                    neighbourList.Add(neighbour);
                                }
                            }
                        }
                    }
                }
            }
        }

        private Dictionary<IPolygon, bool> GetPolygonsAtEdge(IEnumerable<IPolygon> polygons, Point p1, Point p2, Dictionary<Point, HashSet<Point>> ambiguousEdges)
        {
            // Returns the elements that contain edge p1-p2, with true for the same direction, or
            // null for an edge already recorded as ambiguous. An edge shared by more than two
            // triangles is recorded in ambiguousEdges and returns null, so orientation never
            // spreads across it.
            Point refPoint = null;
            HashSet<Point> ePolyInfo;
            // The edge is recorded under whichever endpoint already has a set, p1 checked first; a
            // new set is started under p1.
            if (ambiguousEdges.TryGetValue(p1, out ePolyInfo))
            {
                refPoint = p1;
                if (ePolyInfo.Contains(p2))
                {
                    return null;
                }
            }
            else if (ambiguousEdges.TryGetValue(p2, out ePolyInfo))
            {
                refPoint = p2;
                if (ePolyInfo.Contains(p1))
                {
                    return null;
                }
            }
            int triangleCount = 0;
            Dictionary<IPolygon, bool> result = new Dictionary<IPolygon, bool>();
            foreach (IPolygon poly in polygons)
            {
                // The result of ContainsEdgeWithDirection is read as follows: 0 means the edge is
                // absent, positive means the same direction, and negative means the reverse.
                int val = poly.ContainsEdgeWithDirection(p1, p2);
                if (val != 0)
                {
                    if (!result.ContainsKey(poly))
                    {
                        if (poly is Triangle)
                        {
                            triangleCount++;
                        }
                        result.Add(poly, val > 0);
                    }
                }
            }
            // Example: three triangles meeting at one edge give a triangleCount of 3, so the edge
            // is recorded and skipped; two triangles plus a polygon still pass.
            if (triangleCount > 2)
            {
                if (ePolyInfo != null)
                {
                    if (refPoint == p1)
                    {
                        ePolyInfo.Add(p2);
                    }
                    else if (refPoint == p2)
                    {
                        ePolyInfo.Add(p1);
                    }
                }
                else
                {
                    ePolyInfo = new HashSet<Point>();
                    ePolyInfo.Add(p2);
                    ambiguousEdges.Add(p1, ePolyInfo);
                }
                return null;
            }
            return result;
        }

        private bool IsTessellationTriangle(IPolygon polygon1, IPolygon polygon2)
        {
            // True only for a Polygon and Triangle pair, in either order, where the triangle is
            // identical to one of the polygon's tessellation triangles; two polygons or two
            // triangles give false.
            bool result = false;
            if (polygon1 is Polygon && polygon2 is Triangle)
            {
                Triangle triangle = polygon2 as Triangle;
                // ReSharper disable once HeapView.PossibleBoxingAllocation
                foreach (Triangle tri in (polygon1 as Polygon).TessellationAsList)
                {
                    if (triangle.IsIdentical(tri))
                    {
                        result = true;
                        break;
                    }
                }
            }
            else if (polygon2 is Polygon && polygon1 is Triangle)
            {
                Triangle triangle = polygon1 as Triangle;
                // ReSharper disable once HeapView.PossibleBoxingAllocation
                foreach (Triangle tri in (polygon2 as Polygon).TessellationAsList)
                {
                    if (triangle.IsIdentical(tri))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        private void BuildOctreeForAllTriangles(ref Util.Geometry3D.Octree<RelatedPoint<Triangle>> octTriangles,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Polygon>>  octPolygons,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Face>>     octFaces,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Face>>     octPlaneFaces)
        {
            // Empties all four octrees and refills them from the current geometry: loose triangles
            // go into the triangle index only, and top-level polygon tessellations also into the
            // polygon index. Every direct and solid face goes through BuildOctreeForFace.
            octTriangles.Clear();
            octPolygons.Clear();
            octFaces.Clear();
            octPlaneFaces.Clear();
            // ReSharper disable once RedundantDelegateCreation
            foreach (Triangle t in TriangleList)
            {
                BuildOctreeForTrianglePosition(t, null, null, ref octTriangles, ref octPolygons, ref octFaces);
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Polygon p in PolygonList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Triangle t in p.TessellationAsList)
                {
                    BuildOctreeForTrianglePosition(t, p, null, ref octTriangles, ref octPolygons, ref octFaces);
                }
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Face f in FaceList)
            {
                BuildOctreeForFace(f, ref octTriangles, ref octPolygons, ref octFaces, ref octPlaneFaces);
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Solid s in SolidList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Face f in s.FaceList)
                {
                    BuildOctreeForFace(f, ref octTriangles, ref octPolygons, ref octFaces, ref octPlaneFaces);
                }
            }
        }

        private static void BuildOctreeForFace(Face f,
                                        ref Util.Geometry3D.Octree<RelatedPoint<Triangle>> octTriangles,
                                        ref Util.Geometry3D.Octree<RelatedPoint<Polygon> > octPolygons,
                                        ref Util.Geometry3D.Octree<RelatedPoint<Face> >    octFaces,
                                        ref Util.Geometry3D.Octree<RelatedPoint<Face> >    octPlaneFaces)
        {
            // ReSharper disable once RedundantDelegateCreation
            foreach (Triangle t in f.TriangleList)
            {
                // Face triangles and face tessellation triangles enter the position indices
                // together with their face, and also the plane-offset index that connects cut
                // triangles to this face.
                BuildOctreeForTrianglePosition(t, null, f, ref octTriangles, ref octPolygons, ref octFaces);
                BuildOctreeForTriangleConnection(t, f, ref octPlaneFaces);
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Polygon p in f.PolygonList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Triangle t in p.TessellationAsList)
                {
                    BuildOctreeForTrianglePosition(t, p, f, ref octTriangles, ref octPolygons, ref octFaces);
                    BuildOctreeForTriangleConnection(t, f, ref octPlaneFaces);
                }
            }
        }

        private static void BuildOctreeForTrianglePosition(Triangle t, Polygon pl, Face f,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Triangle>> octTriangles,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Polygon> > octPolygons,
                                         ref Util.Geometry3D.Octree<RelatedPoint<Face> >    octFaces)
        {
            // Each triangle is indexed at its center, and the same center is used in the polygon
            // and face indices when pl or f is given, so one lookup point serves all three.
            if (t == null)
            {
                return;
            }
            Vector3 c = t.Center;
            Point center = new Point(c.X, c.Y, c.Z);
            RelatedPoint<Triangle> res = new RelatedPoint<Triangle>(center, t);
            octTriangles.Insert(res);

            if (pl != null)
            {
                RelatedPoint<Polygon> res2 = new RelatedPoint<Polygon>(center, pl);
                octPolygons.Insert(res2);
            }

            if (f != null)
            {
                RelatedPoint<Face> res3 = new RelatedPoint<Face>(center, f);
                octFaces.Insert(res3);
            }
        }

        private int BuildOctreeOfPointFaceRelation(Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces)
        {
            // Maps every corner of face triangles and face tessellation triangles to the set of
            // faces that touch it. Always returns 0.
            octPointFaces.Clear();
            // ReSharper disable once RedundantDelegateCreation
            foreach (Face f in FaceList)
            {
                BuildOctreeOfPointFaceRelationForFace(f, octPointFaces);
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Solid s in SolidList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Face f in s.FaceList)
                {
                    BuildOctreeOfPointFaceRelationForFace(f, octPointFaces);
                }
            }
            return 0;
        }

        private int BuildOctreeOfPointFaceRelationForFace(Face cpiFace, Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces)
        {
            // ReSharper disable once RedundantDelegateCreation
            foreach (Triangle t in cpiFace.TriangleList)
            {
                for (int instNo = 0; instNo < 3; instNo++)
                {
                    Point pnt = t.GetPoint(instNo);
                    BuildOctreeOfPointFaceRelationForPoint(pnt, cpiFace, octPointFaces);
                }
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Polygon p in cpiFace.PolygonList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Triangle t in p.TessellationAsList)
                {
                    for (int instNo = 0; instNo < 3; instNo++)
                    {
                        Point pnt = t.GetPoint(instNo);
                        BuildOctreeOfPointFaceRelationForPoint(pnt, cpiFace, octPointFaces);
                    }
                }
            }
            return 0;
        }

        private int BuildOctreeOfTriangleFaceRelation(Triangle cpiTriangle, Face cpiFace, Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces)
        {
            // Registers the three corners of a single triangle for the given face.
            for (int instNo = 0; instNo < 3; instNo++)
            {
                Point pnt = cpiTriangle.GetPoint(instNo);
                BuildOctreeOfPointFaceRelationForPoint(pnt, cpiFace, octPointFaces);
            }
            return 0;
        }

        private int BuildOctreeOfPointFaceRelationForPoint(Point pnt, Face cpiFace, Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces)
        {
            // An existing entry at the point gets the face added to its container; otherwise a new
            // container holding only this face is inserted.
            RelatedPoint<FaceContainer> result = null;
            result = octPointFaces.Find(pnt);
            if (result == null)
            {
                FaceContainer fc = new FaceContainer();
                fc.Add(cpiFace);
                result = new RelatedPoint<FaceContainer>(pnt, fc);
                octPointFaces.Insert(result);
            }
            else
            {
                FaceContainer fc = result.RelatedData;
                if (fc != null)
                {
                    fc.Add(cpiFace);
                }
            }
            return 0;
        }

        private static void BuildOctreeForTriangleConnection(Triangle t, Face f, ref Util.Geometry3D.Octree<RelatedPoint<Face>> octPlaneFaces)
        {
            // Indexes each corner shifted along the triangle's plane normal. Triangles in the same
            // plane share these shifted keys at common corners, while a triangle at the same
            // corner in another plane gets a different key. Example: normal (0,0,1) and corner
            // (2,3,0) give the key (2,3,1).
            Vector3 n = t.GetPlane().N;
            Point offset = new Point(n.X, n.Y, n.Z);
            Point p0 = t.GetPoint(0);
            Point lp0 = p0 + offset;
            octPlaneFaces.Insert(new RelatedPoint<Face>(lp0, f));
            Point p1 = t.GetPoint(1);
            Point lp1 = p1 + offset;
            octPlaneFaces.Insert(new RelatedPoint<Face>(lp1, f));
            Point p2 = t.GetPoint(2);
            Point lp2 = p2 + offset;
            octPlaneFaces.Insert(new RelatedPoint<Face>(lp2, f));
        }

        private long UnionNegative(IObject3D negative,
                   ref Util.Geometry3D.Octree<RelatedPoint<Triangle>> octTriangles,
                   ref Util.Geometry3D.Octree<RelatedPoint<Polygon>> octPolygons,
                   ref Util.Geometry3D.Octree<RelatedPoint<Face>> octFaces,
                   ref Util.Geometry3D.Octree<RelatedPoint<Face>> octPlaneFaces,
                   Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces,
                   Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges
                  )
        {
            // Returns 1 if the argument is not a negative Object3D. Each triangle of the opening
            // is first matched by center against the positive's triangles. A hit is treated as a
            // shared surface, so the positive's triangle is removed there and any face or polygon
            // left empty is deleted. Opening triangles without a hit are queued to be attached to
            // a face of this object.
            Object3D neg = negative as Object3D;
            if (!(neg != null && neg.Negative))
            {
                return 1;
            }
            Queue<Triangle> remainingTriangles = new Queue<Triangle>();
            List<Triangle> allNegativeTriangles = neg.AllTriangles();
            // ReSharper disable once RedundantDelegateCreation
            foreach (Triangle tri in allNegativeTriangles)
            {
                Vector3 hp = tri.Center;
                Point center = new Point(hp.X, hp.Y, hp.Z);
                // check triangle
                RelatedPoint<Triangle> resT = octTriangles.Find(center);
                if (resT != null)
                {
                    Triangle t = resT.RelatedData;
                    // This only affects loose triangles. Face and tessellation triangles are
                    // handled by the face and polygon lookups below.
                    Geometry.Triangles.Remove(t);
                    // triangle is not contained in any face (maybe polygon), so remove from parent face or polygon
                    RelatedPoint<Face> resF = octFaces.Find(center);
                    if (resF != null)
                    {
                        Face f = resF.RelatedData;
                        // A face left with neither triangles nor polygons is removed from the
                        // object and from every solid.
                        f.DeepRemove(t, true);
                        // remove face when no triangles are left
                        if (f.TrianglesCount == 0 && f.PolygonsCount == 0)
                        {
                            DeepRemove(f);
                        }
                        continue;
                    }
                    RelatedPoint<Polygon> resP = octPolygons.Find(center);
                    if (resP != null)
                    {
                        Polygon p = resP.RelatedData;
                        // A polygon whose tessellation becomes empty is removed from the object,
                        // from every face and from every solid.
                        p.RemoveFromTessellation(t);
                        // remove polygon when no triangles are left
                        if (p.TrianglesCount == 0)
                        {
                            DeepRemove(p);
                        }
                        continue;
                    }
                }
                else
                {
                    remainingTriangles.Enqueue(tri);
                    continue;
                }
            }
            // connect remaining negative parts
            // it is checked that no hole is created
            int prevRemainingCount = 0;
            // rtCount is the queue size before attaching starts. prevRemainingCount counts failed
            // attempts in a row and returns to 0 after each success.
            int rtCount = remainingTriangles.Count;
            // CASES:
            // CASE 1:  no triangles at all ==> hole at faces without selected triangles when they are ignored
            //          proceed until remaining triangle count is already found
            //          error: hole between two faces
            // CASE 2:  hole at faces without selected triangle - could cause loop!!!  
            if (remainingTriangles.Count > 0)
            {
                do
                {

                    // A copy is attached, not the opening's own triangle. Its corners are
                    // registered in this object's vertex store and it is linked to this object.
                    Triangle remTriangle = remainingTriangles.Dequeue();
                    Triangle newTriangle = new Triangle();
                    newTriangle.CopyFrom(remTriangle);
                    AddVerticesToOctree(newTriangle);
                    newTriangle.Object3D = this;
                    // First try: a face that already has a triangle in the same plane sharing a
                    // corner. Second try, for curved walls: the face of the neighbour across an
                    // edge whose normal is closest.
                    Face cpiFace = FindConnectedFace(newTriangle, ref octPlaneFaces, ref octFaces);
                    // hole when face not found because no neighbour found
                    if (cpiFace == null)
                    {
                        cpiFace = FindSuitableFaceForCurvedCut(newTriangle, octEdges, octFaces);
                    }

                    // hole when face not found - try again when removed later ...
                    if (cpiFace == null)
                    {
                        // A triangle may fit only after its neighbours are attached, so it goes to
                        // the back of the queue. The loop ends when the queue is empty or after
                        // more than rtCount failed attempts in a row, which covers a full pass
                        // with no progress.
                        remainingTriangles.Enqueue(remTriangle);
                        prevRemainingCount++;
                        continue;
                    }
                    // handle the rest
                    cpiFace.Add(newTriangle);
                    prevRemainingCount = 0;
                    // The new triangle is indexed by center and by edges, so triangles still in
                    // the queue can connect to it.
                    BuildOctreeForTrianglePosition(newTriangle, null, cpiFace, ref octTriangles, ref octPolygons, ref octFaces);
                    BuildOctreeForEdgePosition(newTriangle, ref octEdges);
                } while (remainingTriangles.Count != 0 && prevRemainingCount <= rtCount);  // CASE 1 excluded; CASE 2 ok
                // A triangle that found no face would leave a hole: the negative could not be cut.
                if (remainingTriangles.Count != 0)
                {
                    return 1;
                }
            }
            // Both caches are reset because triangles, and possibly faces and polygons, changed.
            ResetAllTrianglesList();
            ResetAllPolygonsList();
            return 0;
        }

        private int BuildOctreeOfEdgeRelation(ref Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges)
        {
            // Direct faces are indexed through their triangle lists only; solid faces contribute
            // their triangles and their polygon tessellations. Always returns 0.
            octEdges.Clear();
            // ReSharper disable once RedundantDelegateCreation
            foreach (Face f in FaceList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Triangle t in f.TriangleList)
                {
                    BuildOctreeForEdgePosition(t, ref octEdges);
                }
            }
            // ReSharper disable once RedundantDelegateCreation
            foreach (Solid s in SolidList)
            {
                // ReSharper disable once RedundantDelegateCreation
                foreach (Face f in s.FaceList)
                {
                    // ReSharper disable once RedundantDelegateCreation
                    foreach (Triangle t in f.TriangleList)
                    {
                        BuildOctreeForEdgePosition(t, ref octEdges);
                    }
                    // ReSharper disable once RedundantDelegateCreation
                    foreach (Polygon p in f.PolygonList)
                    {
                        // ReSharper disable once RedundantDelegateCreation
                        foreach (Triangle t in p.Tessellation)
                        {
                            BuildOctreeForEdgePosition(t, ref octEdges);
                        }
                    }
                }
            }
            return 0;
        }

        private static void BuildOctreeForEdgePosition(Triangle t, ref Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges)
        {
            if (t == null)
            {
                return;
            }
            // Each edge is keyed by its midpoint, so two triangles sharing an edge get the same
            // key and end up in one FaceContainer. Example: (0,0,0),(2,0,0),(0,2,0) and
            // (2,0,0),(2,2,0),(0,2,0) share the midpoint (1,1,0).
            Point p0 = t.GetPoint(0);
            Point p1 = t.GetPoint(1);
            Point p2 = t.GetPoint(2);
            Point edge01 = new Point((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2, (p0.Z + p1.Z) / 2);
            Point edge12 = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
            Point edge02 = new Point((p0.X + p2.X) / 2, (p0.Y + p2.Y) / 2, (p0.Z + p2.Z) / 2);
            RelatedPoint<FaceContainer> res = null;
            res = octEdges.Find(edge01);
            if (res == null)
            {
                FaceContainer fc = new FaceContainer();
                fc.Add(t);
                res = new RelatedPoint<FaceContainer>(edge01, fc);
                octEdges.Insert(res);
            }
            else
            {
                FaceContainer fc = res.RelatedData;
                if (fc != null)
                {
                    fc.Add(t);
                }
            }
            res = octEdges.Find(edge12);
            if (res == null)
            {
                FaceContainer fc = new FaceContainer();
                fc.Add(t);
                res = new RelatedPoint<FaceContainer>(edge12, fc);
                octEdges.Insert(res);
            }
            else
            {
                FaceContainer fc = res.RelatedData;
                if (fc != null)
                {
                    fc.Add(t);
                }
            }
            res = octEdges.Find(edge02);
            if (res == null)
            {
                FaceContainer fc = new FaceContainer();
                fc.Add(t);
                res = new RelatedPoint<FaceContainer>(edge02, fc);
                octEdges.Insert(res);
            }
            else
            {
                FaceContainer fc = res.RelatedData;
                if (fc != null)
                {
                    fc.Add(t);
                }
            }
        }

        private static int Compare(KeyValuePair<double, Triangle> a, KeyValuePair<double, Triangle> b)
        {
            // Sorts ascending by key; FindSuitableFaceForCurvedCut then takes the last entry, the
            // largest cosine.
            return a.Key.CompareTo(b.Key);
        }

        private Face FindSuitableFaceForCurvedCut(Triangle t, Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octEdges, Util.Geometry3D.Octree<RelatedPoint<Face>> octFaces)
        {
            // Requires at least two of the three edge midpoints to be indexed, so the triangle
            // must border existing triangles along two edges. Among all triangles at those edges,
            // it picks the one whose normal forms the smallest angle with its own, and returns
            // that triangle's face if one is indexed at its center.
            List<Triangle> neighbours = new List<Triangle>();
            List<KeyValuePair<double, Triangle>> dotProducts = new List<KeyValuePair<double, Triangle>>();
            Point p0 = t.GetPoint(0);
            Point p1 = t.GetPoint(1);
            Point p2 = t.GetPoint(2);
            if (p0 == null || p1 == null || p2 == null)
            {
                return null;
            }
            Point edge01 = new Point((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2, (p0.Z + p1.Z) / 2);
            Point edge12 = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
            Point edge02 = new Point((p0.X + p2.X) / 2, (p0.Y + p2.Y) / 2, (p0.Z + p2.Z) / 2);
            RelatedPoint<FaceContainer> res01 = octEdges.Find(edge01);
            RelatedPoint<FaceContainer> res12 = octEdges.Find(edge12);
            RelatedPoint<FaceContainer> res02 = octEdges.Find(edge02);
            // && binds tighter than ||, so the test reads as any two of the three lookups being
            // null.
            if (res01 == null && res12 == null || res12 == null && res02 == null || res01 == null && res02 == null)
            {
                return null;
            }
            if (res01 != null)
            {
                FaceContainer fc01 = res01.RelatedData;
                neighbours.AddRange(fc01.GetTriangles());
            }
            if (res12 != null)
            {
                FaceContainer fc12 = res12.RelatedData;
                neighbours.AddRange(fc12.GetTriangles());
            }
            if (res02 != null)
            {
                FaceContainer fc02 = res02.RelatedData;
                neighbours.AddRange(fc02.GetTriangles());
            }
            double dotProd = 0;
            Vector3 nMax = t.CalcNormal();
            foreach (Triangle n in neighbours)
            {
                Vector3 neighbourNormal = n.CalcNormal();
                dotProd = nMax.CosAngleBetween(neighbourNormal);
                dotProducts.Add(new KeyValuePair<double, Triangle>(dotProd, n));
            }
            dotProducts.Sort(Compare);
            Triangle maxTri = dotProducts[dotProducts.Count - 1].Value;
            Vector3 center = maxTri.Center;
            Point p = new Point(center.X, center.Y, center.Z);
            RelatedPoint<Face> res = octFaces.Find(p);
            if (res != null)
            {
                Face f = res.RelatedData;
                RelatedPoint<Face> nF = new RelatedPoint<Face>(p, f);
                octFaces.Insert(nF);
                return f;
            }
            return null;
        }

        private Face FindConnectedFace(Triangle t, ref Util.Geometry3D.Octree<RelatedPoint<Face>> octPlaneFaces, ref Util.Geometry3D.Octree<RelatedPoint<Face>> octFaces)
        {
            // Looks up the triangle's corners shifted along its plane normal, in the order 0, 1,
            // 2, and moves on from hits whose face has no Object3D. On success, the triangle's
            // center and shifted corners are indexed under that face so later triangles can join
            // through it.
            Vector3 n = t.GetPlane().N;
            Point offset = new Point(n.X, n.Y, n.Z);
            Point p0 = t.GetPoint(0);
            Point lp0 = p0 + offset;
            RelatedPoint<Face> res = null;
            res = octPlaneFaces.Find(lp0);
            // A null Object3D marks a face that DeepRemove detached during the cut. Its index
            // entries remain, so they have to be ignored here.
            if (res == null || res.RelatedData.Object3D == null)
            {
                Point p1 = t.GetPoint(1);
                Point lp1 = p1 + offset;
                res = octPlaneFaces.Find(lp1);
                if (res == null || res.RelatedData.Object3D == null)
                {
                    Point p2 = t.GetPoint(2);
                    Point lp2 = p2 + offset;
                    res = octPlaneFaces.Find(lp2);
                }
            }
            if (res == null)
            {
                return null;
            }
            Face f = res.RelatedData;
            if (f.Object3D == null)
            {
                return null;
            }
            Vector3 c = t.Center;
            Point p = new Point(c.X, c.Y, c.Z);
            RelatedPoint<Face> nF = new RelatedPoint<Face>(p, f);
            octFaces.Insert(nF);
            BuildOctreeForTriangleConnection(t, f, ref octPlaneFaces);
            return f;
        }

        private Face FindSuitableFace(Triangle t, Util.Geometry3D.Octree<RelatedPoint<FaceContainer>> octPointFaces)
        {
            // Returns the first face that the point-to-face index lists at all three corners, or
            // null when a corner is unknown or the face found has been detached.
            Point p0 = t.GetPoint(0);
            RelatedPoint<FaceContainer> res0 = octPointFaces.Find(p0);
            Point p1 = t.GetPoint(1);
            RelatedPoint<FaceContainer> res1 = octPointFaces.Find(p1);
            Point p2 = t.GetPoint(2);
            RelatedPoint<FaceContainer> res2 = octPointFaces.Find(p2);
            if (res0 == null || res1 == null || res2 == null)
            {
                return null;
            }
            FaceContainer fc0 = res0.RelatedData;
            FaceContainer fc1 = res1.RelatedData;
            FaceContainer fc2 = res2.RelatedData;
            List<Face> faceList0 = fc0.GetFaces();
            Face cpiFace = null;
            foreach (Face face in faceList0)
            {
                if (fc1.Contains(face) && fc2.Contains(face))
                {
                    cpiFace = face;
                    break;
                }
            }
            // hole found
            if (cpiFace != null && cpiFace.Object3D == null)
            {
                cpiFace = null;
            }
            return cpiFace;
        }

        public void CopyFromWithSolidFace(IObject3D obj)
        {
            // Clears this object and builds one new solid in which each top-level polygon of the
            // source becomes a face holding only that polygon. The source's loose triangles, faces
            // and solids are not copied, and the OBBs are copied as in CopyFrom.
            ClearGeometry();
            Object3D o3e = obj as Object3D;
            Solid newS = new Solid();
            foreach (Polygon p in o3e.PolygonList)
            {
                Face newF = new Face();
                Polygon newP = new Polygon(p, true);
                newF.AddPolygonOrTriangle(newP);
                newS.Add(newF);
            }
            Add(newS);
            if (o3e.OptOBB != null)
            {
                OOBB optOBB = new OOBB();
                optOBB.CopyFrom(o3e.OptOBB as OOBB);
                OptOBB = optOBB;
            }
            if (o3e.OptOBBxy != null)
            {
                OOBBxy optOBBxy = new OOBBxy();
                optOBBxy.CopyFrom(o3e.OptOBBxy as OOBBxy);
                OptOBBxy = optOBBxy;
            }
        }

        #endregion

        #region private members

        /// <summary>
        /// Inits all members in a well-defined state
        /// </summary>
        private void Init()
        {
            // Both constructors reach this, so these are the defaults for every new object.
            Negative = false;
            BelongsToCompositeContainer = false;
            RefID = String.Empty;
        }

        /// <summary>
        /// Object geometry must first be loaded from pm - use lazy instantiation
        /// </summary>
        private void LoadGeometry()
        {
        }

        #endregion

        #region ICpiPersistenceData Member

        /// <summary>
        /// Caches needed data information from *.sav file
        /// </summary>
        public void CacheData()
        {
        }
        #endregion


        #region ISerializable Member
        /// <summary>
        /// Serializes the geometry data of the object.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
                                  System.Runtime.Serialization.StreamingContext context)
        {
            // Only the unit and the five geometry collections are written; ID, name, material,
            // flags and OBBs are not. Each collection's type must itself be serializable for this
            // to succeed.
            info.AddValue("Unit", Geometry.Unit);

            info.AddValue("Vertices", Geometry.Vertices);
            info.AddValue("Triangles", Geometry.Triangles);
            info.AddValue("Polygons", Geometry.Polygons);
            info.AddValue("Faces", Geometry.Faces);
            info.AddValue("Solids", Geometry.Solids);
        }
        #endregion

        #region curved surfaces

        /// <summary>
        /// Combines the curved faces if their vertex normal are same.
        /// </summary>
        /// <param name="faceList">List of faces.</param>
        /// <returns> List of faces which are not included in the first face list</returns>
        public static List<Face> CombineCurvedFace(List<Face> faceList)
        {
            // Default tolerance, twice the sine of a fixed angle constant. It becomes dEps, which
            // IsEqual uses when the normals at shared edges are compared.
            double maxDiffMinAngle01 = Math.Sin(0.17453292519943295) * 2;
             return CombineCurvedFace(faceList, maxDiffMinAngle01);
         }

        /// <summary>
        /// Combines the curved faces if their vertex normal are same.
        /// </summary>
        /// <param name="faceList">List of faces.</param>
        /// <param name="dEps">Epsilon value</param>
        /// <returns> List of faces which are not included in the first face list</returns>
        public static List<Face> CombineCurvedFace(List<Face> faceList, double dEps)
        {
            // Builds, for every curved face, a map from edge midpoint to triangle that keeps only
            // boundary edges. It then merges pairs of curved faces whose boundaries share edges
            // with matching normals. faceList is changed in place, and the faces merged away are
            // returned.
            List<Face> removedFaceList = new List<Face>();
            List<Dictionary<Vertex, Triangle>> faceDataList = new List<Dictionary<Vertex, Triangle>>(faceList.Count);
            List<Vertex> edgeData = new List<Vertex>();

            Predicate<Vertex> vertexMatcher;
            foreach (Face face in faceList)
            {
                if (face.Shape != EFaceShape.Curved)
                {
                    faceDataList.Add(null);
                }
                else
                {
                    // Non-curved faces get a null slot so that faceDataList stays index-aligned
                    // with faceList.
                    Dictionary<Vertex, Triangle> edgeFaceMapFirst = new Dictionary<Vertex, Triangle>(face.TrianglesCount);
                    faceDataList.Add(edgeFaceMapFirst);
                    foreach (Triangle triangleFirst in face.TriangleList)
                    {
                        for (int instIndex = 0; instIndex <= 2; instIndex++)
                        {
                            // ReSharper disable once RedundantDelegateCreation
                            IVertex ivFirst = triangleFirst[instIndex];
                            IVertex ivSecondFirst = triangleFirst[(instIndex + 1) % 3];
                              Vertex edgeMidPoint = new Vertex((ivFirst.X + ivSecondFirst.X) / 2, (ivFirst.Y + ivSecondFirst.Y) / 2, (ivFirst.Z + ivSecondFirst.Z) / 2);
                    
                            // edgeData is searched linearly with IsEqual, so equal midpoints from
                            // any face resolve to one Vertex object and the per-face dictionaries
                            // meet on the same key.
                            vertexMatcher = v => v.IsEqual(edgeMidPoint);
                            Vertex temp = edgeData.Find(vertexMatcher);
                            if (temp == null)
                            {
                                edgeData.Add(edgeMidPoint);
                                temp = edgeMidPoint;
                            }
                            // An edge seen a second time within the same face is interior and is
                            // removed again, so only edges on the face's border stay. Example: two
                            // triangles sharing midpoint M first add M and then remove it.
                            if (edgeFaceMapFirst.ContainsKey(temp))
                            {
                                edgeFaceMapFirst.Remove(temp);
                            }
                            else
                            {
                                edgeFaceMapFirst.Add(temp, triangleFirst);
                            }
                        }
                    }
                }
            }
            // ReSharper disable once ForCanBeConvertedToForeach
            // cannot be used, because collection is changed inside loop ...
            for (int faceIndexFirst = faceList.Count - 2; faceIndexFirst >= 0; faceIndexFirst--)
            {
                // Both indices run backwards, so removing the second face at a higher index does
                // not shift faces still to be visited; faceDataList is trimmed in step.
                if (faceList[faceIndexFirst].Shape == EFaceShape.Curved)
                {
                    // ReSharper disable once ForCanBeConvertedToForeach
                    for (int faceIndexSecond = faceList.Count - 1; faceIndexSecond > faceIndexFirst; faceIndexSecond--)
                    {
                        if (faceList[faceIndexSecond].Shape == EFaceShape.Curved)
                        {
                            Dictionary<Vertex, Triangle> faceDataFirst = faceDataList[faceIndexFirst];
                            Dictionary<Vertex, Triangle> faceDataSecond = faceDataList[faceIndexSecond];

                            if (faceDataFirst != null && faceDataSecond != null && CanFacesBeCombined(faceDataFirst, faceDataSecond, dEps))
                            {
                                CombineFace(faceList[faceIndexFirst], faceList[faceIndexSecond]);
                                removedFaceList.Add(faceList[faceIndexSecond]);
                                // The absorbed face leaves faceList, its data leaves faceDataList,
                                // and it is reported in the returned list.
                                faceList.RemoveAt(faceIndexSecond);
                                faceDataList.RemoveAt(faceIndexSecond);
                            }
                        }
                    }
                }
            }
            return removedFaceList;
        }

        /// <summary>
        /// Indicates whether two faces are same
        /// </summary>
        /// <param name="faceData01">face 01</param>
        /// <param name="faceData02">face 02</param>
        /// <param name="dEps">epsilon value to check normal direction</param>
        /// <returns>Weather 2 curved faces are same or not</returns>
        private static bool CanFacesBeCombined(Dictionary<Vertex, Triangle> faceData01, Dictionary<Vertex, Triangle> faceData02, double dEps)
        {
            // Pairs the triangles on both sides of every boundary edge the two faces share. The
            // faces can be combined only if at least one edge is shared and every pair's normals
            // are equal within dEps.
            List<Triangle> firstList = new List<Triangle>();
            List<Triangle> secondList = new List<Triangle>();
            foreach (KeyValuePair<Vertex, Triangle> pair in faceData02)
            {
                Vertex k = pair.Key;
                Triangle val = pair.Value;
                Triangle tempVal = null;
                if (faceData01.TryGetValue(k, out tempVal))
                {
                    firstList.Add(tempVal);
                    secondList.Add(val);
                }
            }
            bool canCombine = true;
            if (firstList.Count > 0)
            {
                for (int i = 0; i < firstList.Count; i++)
                {
                    Vector3 normalOne = firstList[i].CalcNormal();
                    Vector3 normalTwo = secondList[i].CalcNormal();
                    if (!normalOne.IsEqual(normalTwo, dEps))
                    {
                        canCombine = false;
                    }
                }
            }
            else
            {
                canCombine = false;
            }
            return canCombine;
        }
        private static void CombineFace(Face face01, Face face02)
        {
            // Adds every triangle and polygon of face02 to face01.
            foreach (Triangle triangle in face02.TriangleList)
            {
                face01.Add(triangle);
            }
            foreach (Polygon polygon in face02.PolygonList)
            {
                face01.Add(polygon);
            }
        }

        #endregion
    }
}
