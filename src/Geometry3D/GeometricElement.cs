using System;
using System.Collections;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.Optimization;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Geometry3D
{
  /// <summary>
  /// Base class for object that contains a set of vertices. It supports updating it minimum bounding box.
  /// </summary>
  public class GeometricElement : CPI.CpiObject, IOptimizable
  {
    #region private members
    /// <summary>
    /// Stays null until UpdateBoundingBox runs, and goes back to null whenever the vertex set
    /// changes.
    /// </summary>
    private BoundingBox _bb;
    private OOBB _oobb;
    private OOBBxy _optOBBxy;
    /// <summary>
    /// The unit passed at construction. Unit reports the current geometry's unit, which
    /// ClearVertices(EUnit) can change.
    /// </summary>
    private EUnit _originalUnit;
    #endregion

    protected GeometricElement()
    {
      Init(CPI.Core.BaseUnit);
    }

    public GeometricElement(EUnit u)
    {
      Init(u);
    }

    public GeometricElement(string id, string name, EUnit u) : base(id, name)
    {
      Init(u);
    }

    /// <summary>
    /// The original unit, this instance created (when calling <see cref="M:GeometricElement"/> constructor).
    /// </summary>
    public EUnit OriginalUnit
    {
      get { return _originalUnit; }
    }

      /// <summary>
      /// Gets the vertices within this mesh.
      /// </summary>
      public IEnumerable<IVertex> Vertices
      {
          // Builds a new list snapshot on every call; items that are not IVertex are skipped.
          get
          {
              List<IVertex> vertexList = new List<IVertex>();
              OctreeIterator vertices = new OctreeIterator(Geometry.Vertices);
              while (vertices.Next() != null)
              {
                  IVertex v = (vertices.CurrentPoint as IVertex);
                  if (v != null)
                      vertexList.Add(v);
              }
              return vertexList;
          }
      }

      public IEnumerable<Vertex> VertexList
      {
          get
          {
              List<Vertex> vertexList = new List<Vertex>();
              OctreeIterator vertices = new OctreeIterator(Geometry.Vertices);
              while (vertices.Next() != null)
              {
                  Vertex v = (vertices.CurrentPoint as Vertex);
                  if (v != null)
                      vertexList.Add(v);
              }
              return vertexList;
          }
      }

    public OctreeIterator GetVertexIterator()
    {
      return new OctreeIterator(Geometry.Vertices);
    }

      /// <summary>
      /// Counts vertices.
      /// </summary>
      /// <returns></returns>
      [Obsolete("This property is obsolete; Use property VerticesCount instead!!")]
      public int CountVertices
      {
          get
          {
              return Geometry.Vertices.Count;
          }
      }

      /// <summary>
      /// Counts vertices.
      /// </summary>
      /// <returns></returns>
      public int VerticesCount
      {
          get
          {
              return Geometry.Vertices.Count;
          }
      }

      /// <summary>
      /// The bounding box of this element (positioned within object coordinates). If no bounding box is yet calculated null will be returned.
      /// </summary>
      public BoundingBox BoundingBox
      {
          get
          {
              return _bb;
          }
      }

      /// <summary>
      /// The optimized (see <see cref="QuariNex.Components.Util.Geometry3D.Calculator"/>) oriented bounding box (see <see cref="OOBB"/>). If no oriented bounding box is yet calculated null will be returned.
      /// </summary>
      public IOOBB OptOBB
      {
          get { return _oobb; }
          set {_oobb = value as OOBB;}
      }

      /// <summary>
      /// This element is a xy-projection of its geometry w.r.t. an orientation (see <see cref="Calculator"/> ). It can be used to display a 2d top view of the element. 
      /// If no the optimized oriented bounding box xy is yet calculated null will be returned.
      /// </summary>
      public IOOBBxy OptOBBxy
      {
          get { return _optOBBxy; }
          set { _optOBBxy = value as OOBBxy; }
      }

      public EUnit Unit
      {
          get { return Geometry.Unit; }
      }

    protected void Init(EUnit unit)
    {
      _originalUnit = unit;

      InitGeometry(unit);
    }

    public void InitGeometry(EUnit unit)
    {
      // The octree tolerance and precision come from the unit's defaults.
      InitGeometry(unit, Octree.DefaultEps(unit), Octree.DefaultPrec(unit));
    }

    public void InitGeometry(EUnit unit, double eps, int prec)
    {
      Geometry = new Geometry(unit, eps, prec);
    }

      /// <summary>
      /// Gets or sets a value indicating whether set of vertices is read only.
      /// </summary>
      public bool IsReadOnly
      {
          get
          {
              return Geometry.Vertices.IsReadOnly;
          }
          set
          {
              Geometry.Vertices.IsReadOnly = value;
          }
      }

    /// <summary>
    /// Adds a vertex to the geometry. If the vertex is already added, then this function has no effect.
    /// </summary>
    /// <param name="v">The vertex.</param>
    /// <returns>The vertex itself. Maybe an other vertex having the same coordinates.</returns>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="v"/> is null.</exception>
    public IVertex Add(IVertex v)
    {
      Vertex vertex = v as Vertex;
      return AddVertex(vertex);
    } 


    /// <summary>
    /// The bounding box is cleared only when the octree stored this very point. When a vertex with
    /// the same coordinates already exists, that stored vertex is returned and the box stays valid.
    /// </summary>
    protected Vertex AddVertex(Vertex v)
    {
      Point p = v;
      Point p2 = Geometry.Vertices.Insert(p);
      if (p2 == p) ClearBoundingBox();
        return p2 as Vertex;
    }

    /// <summary>
    /// The iterator copies the vertices before the octree is cleared, then refills it without p.
    /// </summary>
    protected void RemoveVertex(Point p)
    {
      ClearBoundingBox();

      Octree o = Geometry.Vertices;
      OctreeIterator i = GetVertexIterator();
      o.Clear();

      while (i.Next() != null)
        if (!i.CurrentPoint.IsEqual(p)) o.Insert(i.CurrentPoint);
    }

    public void ClearVertices()
    {
      ClearBoundingBox();

      Geometry.Vertices.Clear();
    }

    public void ClearVertices(EUnit unit)
    {
      ClearBoundingBox();

      Geometry.ClearVertices(unit, Octree.DefaultEps(unit), Octree.DefaultPrec(unit));
    }

    /// <summary>
    /// Finds a vertex with given coordinates.
    /// </summary>
    /// <param name="x">The x-coordinate.</param>
    /// <param name="y">The y-coordinate.</param>
    /// <param name="z">The z-coordinate.</param>
    /// <returns>The vertex or null.</returns>
    public Point FindVertex(double x, double y, double z)
    {
      return Geometry.Vertices.Find(x, y, z);
    }

    /// <summary>
    /// Updates the optimized oriented bounding box (see class <see cref="GeometricElement.OBB"/>). This box contains all the vertices of the geometry.
    /// </summary>
    /// <param name="prec">The absolute precision of the orientation angle.</param>
    /// <returns>The optimized box or null.</returns>
    public OOBB UpdateOptOBB(double prec)
    {
      if (Geometry.Vertices.Count > 0)
      {
        if (_oobb == null) _oobb = new OOBB();

        // Requires at least one vertex; with none, the previous box, or null, is returned
        // unchanged.
        _oobb.CopyFrom(Geometry.Vertices.CalcOptOBB(prec));
      }

      return _oobb;
    }

    public OOBBxy UpdateOptOBBxy(double prec)
    {
      if (Geometry.Vertices.Count > 0)
      {
        if (_optOBBxy == null) _optOBBxy = new OOBBxy();

        _optOBBxy.CopyFrom(Geometry.Vertices.CalcOptOBBxy(prec));

        // The xy box gets its base at the lowest z and its height from the z-range. For example, z
        // values from 2 to 5 give Origin.Z 2 and Height 3.
        double z = Geometry.Vertices.MinZ;

        _optOBBxy.Origin.Z = z;
        _optOBBxy.Height = Geometry.Vertices.MaxZ - z;
      }

      return _optOBBxy;
    }

    /// <summary>
    /// Gets the oriented bounding box (see <see cref="GeometricElement.OBB"/>). This box contains all the vertices of the geometry 
    /// and has a given angles of direction.
    /// </summary>
    /// <param name="a1">an angle of direction.</param>
    /// <param name="a2">an angle of direction..</param>
    /// <param name="a3">an angle of direction.</param>
    /// <returns>The calculated box or null.</returns>
    public OBoundingBox CalcOBB(double a1, double a2, double a3)
    {
      return Geometry.Vertices.CalcOBB(a1, a2, a3);
    }

    /// <summary>
    /// Updates the bounding box (see <see cref="BoundingBox"/> ) of this element.
    /// </summary>
    /// <returns>The bounding box.</returns>
    public BoundingBox UpdateBoundingBox()
    {
      if (_bb == null) _bb = new BoundingBox();

      Geometry.Vertices.CalculateBoundingBox(_bb);

      return _bb;
    }

    /// <summary>
    /// Resets the bounding box. If you want to use the <see cref="BoundingBox"/> you than have to call function <see cref="UpdateBoundingBox"/> again.
    /// </summary>
    public void ClearBoundingBox()
    {
      _bb = null;
    }

    public virtual void SwapCoordinates(int x, int y, int z) 
    {
    }

    protected virtual Geometry Geometry { get; set; }

    #region IOptimizable Members
    /// <summary>
    /// This function returns the Fitness function associated with this object and the vertices. An optimization 
    /// method can than minimize the returned Fitness.
    /// </summary>
    /// <param name="x">The optimization angles.</param>
    /// <returns></returns>
    public Fitness GetFitness(double[] x)
    {
      // Returns the negative box volume, so minimizing the fitness maximizes the volume. Every
      // angle must lie in [0, π] for the result to be valid.
      Fitness f = new Fitness();

      OBoundingBox oobb = Geometry.Vertices.CalcOBB(x[0], x[1], x[2]);
      f.value = -oobb.Volume;
      f.isValid = true;

      for (int i = 0; i < 3; i++) if ((x[i] < LowerLimit) || (x[i] > UpperLimit)) f.isValid = false;

      return f;
    }

    public double LowerLimit
    {
      get { return 0; }
    }

    public int NrParameters
    {
      get { return 3; }
    }

    public double UpperLimit
    {
      get { return Math.PI; }
    }
    #endregion
  }
}
