using System.Collections.Generic;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.CPI;
using System;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.ModelBase;

namespace QuariNex.Components.Model.Geometry3D
{
  /// <summary>
  /// A triangle uses 3 vertices to create one 3d surface
  /// </summary>
  [Serializable]
  public class Triangle : Util.Geometry3D.Triangle, ITriangle
  {
    /// <summary>
    /// The owning Object3D is not serialized, so it is null after deserialization.
    /// </summary>
    [NonSerialized]
    private Object3D _object3D;

    #region constructors/ZeroPointer

    /// <summary>
    /// Default-Constructor
    /// </summary>
    public Triangle() : base()
    {
      this.TextureCoords = null;
    }

    /// <summary>
    /// Constructor
    /// Setting 3 Points
    /// </summary>
    /// <param name="v1">Vertex 1</param>
    /// <param name="v2">Vertex 2</param>
    /// <param name="v3">Vertex 3</param>
    public Triangle(IVertex v1, IVertex v2, IVertex v3)
      : base()
    {
      this.TextureCoords = null;
      //convert IVertex to Vertex
      base.SetPoint(0, v1 as Vertex);
      base.SetPoint(1, v2 as Vertex);
      base.SetPoint(2, v3 as Vertex);
    }

    /// <summary>
    /// Constructor
    /// Setting 3 Points
    /// </summary>
    /// <param name="v1">Vertex 1</param>
    /// <param name="v2">Vertex 2</param>
    /// <param name="v3">Vertex 3</param>
    public Triangle(Vertex v1, Vertex v2, Vertex v3)
      : base()
    {
      this.TextureCoords = null;
      base.SetPoint(0, v1);
      base.SetPoint(1, v2);
      base.SetPoint(2, v3);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="initializer">initializer object containing the instance data of the geometry object</param>
    public Triangle(IInitializer initializer)
      : base()
    {
    }

    /// <summary>
    /// Copy  Constructor
    /// </summary>
    /// <param name="t"></param>
    public Triangle(Triangle t)
      : base()
    {
      CopyFrom(t);
    }
    
    #endregion
    #region Public Members
    #region Methods
    /// <summary>
    /// TriangleIndizierung
    /// </summary>
    public IVertex this[int index]
    {
      get
      {
        // The getter does no range check of its own, unlike the setter.
        return base.GetPoint<Vertex>(index);
      }
      set
      {
        if (index >= 0 && index < 3)
        {
          // A value that is not a Vertex is stored as null.
          base.SetPoint(index, value as Vertex);
        }
        else
        {
          throw (new IndexOutOfRangeException());
        }
      }
    }

    /// <summary>
    /// The 3 vertices of this triangle are returned in an IList instance
    /// </summary>
    public List<IVertex> VerticesToList
    {
      get
      {
        List<IVertex> vertices = new List<IVertex>();
        vertices.Add(base.GetPoint(0) as Vertex);
        vertices.Add(base.GetPoint(1) as Vertex);
        vertices.Add(base.GetPoint(2) as Vertex);

        return vertices;
      }
    }

    /// <summary>
    /// The 3 vertices of this triangle are returned in an IList instance
    /// </summary>
    [Obsolete("This property is obsolete; use VerticesToList instead! Performance issue: On each access VerticesToList creates a new list and copies all vertices into this list (similar to Vertices)")]
    public IEnumerable<IVertex> Vertices
    {
        get
        {
            return VerticesToList;
        }
    }


    /// <summary>
    /// Contains the texture coordinates of the vertices
    /// </summary>
    public Dictionary<IVertex, TextureCoordinates> TextureCoords
    {
      get;
      set;
    }
    #endregion
    #endregion
    
    #region Internal Methods
    /// <summary>
    /// Vertices of the specified triangle are copied into this triangle
    /// </summary>
    /// <param name="tri">Triangle to copy vertices from</param>
    public void CopyFrom(Triangle tri)
    {
      int MyCounter = 0;
      foreach(Vertex v in tri.Points)
      {
        // Vertices are deep-copied, so editing the copy leaves the source triangle untouched.
        Vertex NewVertex = new Vertex(v.X, v.Y, v.Z);
        base.SetPoint(MyCounter, NewVertex);
        MyCounter++;
      }
      // Texturkoordinaten
      this.TextureCoords = null;
      if (tri.TextureCoords != null)
      {
        this.TextureCoords = new Dictionary<IVertex, TextureCoordinates>();
        // Texture coordinates are re-keyed by position: each source vertex's entry goes to the
        // new vertex at its place.
        for (int i = 0; i < 3; i++)
        {
          TextureCoordinates coord;
          if (!tri.TextureCoords.TryGetValue(tri[i], out coord))
          {
            continue;
          }
          TextureCoordinates c = new TextureCoordinates();
          c.U = coord.U;
          c.V = coord.V;
          this.TextureCoords.Add(this[i], c);
        }
      }
    }
    #endregion
    
 
    #region Internal Properties
    /// <summary>
    /// Object3D Instance which is containing the triangle.
    /// </summary>
    public Object3D Object3D
    {
      get
      {
        return _object3D;
      }
      set
      {
        _object3D = value;
      }
    }

    #endregion
  }
}
