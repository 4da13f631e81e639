using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.ClashDetection
{
  /// <summary>
  /// The CPI equivalent element to the Clash DB entity object.
  /// </summary>
  public class Clash : GeometricElement, IClash
  {
    #region private members
    private EClashState _clashState;
    private string _idLeft;
    private string _idRight;
    private ICpiObject _rightObject;
    private ICpiObject _leftObject;
    /// <summary>
    /// The lines' endpoints are stored as the geometry's own vertices.
    /// </summary>
    private IList<ILine> _lines = new List<ILine>();
    #endregion

    public Clash(string id, string name)
      : base(id, name, CPI.Core.BaseUnit)
    {
    }

    public Clash(IInitializer initializer)
        : base(initializer.Id, initializer.Name, CPI.Core.BaseUnit)
    {
    }

    /// <summary>
    /// Gets or sets the key.
    /// </summary>
    /// <value>The key.</value>
    public string Key { get; set; }
    /// <summary>
    /// Gets or sets the detected. since this is a nuallable DateTime it can be checked for 
    /// </summary>
    /// <value>The detected.</value>
    public DateTime? Detected { get; set; }
    /// <summary>
    /// Gets or sets the group.
    /// </summary>
    /// <value>The group.</value>
    public ClashGroup Group { get; set; }
    /// <summary>
    /// Gets or sets the left object.
    /// </summary>
    /// <value>The left object.</value>
    public ICpiObject LeftObject
    {
      get { return _leftObject; }
      set { _leftObject = value; }
    }
    /// <summary>
    /// Gets or sets the right object.
    /// </summary>
    /// <value>The right object.</value>
    public ICpiObject RightObject
    {
      get { return _rightObject; }
      set { _rightObject = value; }
    }

    /// <summary>
    /// Gets or sets the state of the clash.
    /// </summary>
    /// <value>The state of the clash.</value>
    public EClashState ClashState
    {
      get { return _clashState; }
      set { _clashState = value; }
    }

    #region IClash Members
    /// <summary>
    /// Gets the lines.
    /// </summary>
    /// <value>The lines.</value>
    public IEnumerable<ILine> Lines
    {
      get { return _lines; }
    }

    /// <summary>
    /// Adds the line.
    /// </summary>
    /// <param name="line">The line.</param>
    public void AddLine(ILine line)
    {
      Line l = line as Line;
      if (l != null)
      {
        // Swaps each endpoint for the vertex actually held in the geometry, so lines sharing a
        // coordinate share one vertex object. An endpoint that is not a Vertex makes the call
        // throw.
        l.VertexA = base.AddVertex(l.VertexA);
        l.VertexB = base.AddVertex(l.VertexB);
        // The argument is added without checking for duplicates; use HasLine first to avoid them.
        _lines.Add(line);
      }
    }

    /// <summary>
    /// Delets the line.
    /// </summary>
    /// <param name="line">The line.</param>
    public void RemoveLine(ILine line)
    {
      // Removes only the line; its vertices stay in the geometry.
      _lines.Remove(line);
    }

    /// <summary>
    /// Checks whether the line does already exist.
    /// </summary>
    /// <param name="p1">The P1.</param>
    /// <param name="p2">The P2.</param>
    /// <returns></returns>
    public bool HasLine(Vertex p1, Vertex p2)
    {
      foreach (ILine i in _lines)
      {
        Line l = i as Line;
        if (l != null)
        {
          // Endpoint order is ignored, so A–B matches B–A within Eps.Point.
          if ((l.VertexA.IsEqual(p1, Components.Util.Eps.Point) && l.VertexB.IsEqual(p2, Components.Util.Eps.Point)) ||
              (l.VertexA.IsEqual(p2, Components.Util.Eps.Point) && l.VertexB.IsEqual(p1, Components.Util.Eps.Point)))
            return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Adds the vertex.
    /// </summary>
    /// <param name="vertex">The vertex.</param>
    public void AddVertex(IVertex vertex)
    {
      base.AddVertex(vertex as Vertex);
    }

    /// <summary>
    /// Removes the vertex.
    /// </summary>
    /// <param name="vertex">The vertex.</param>
    public void RemoveVertex(IVertex vertex)
    {
      base.RemoveVertex(vertex as Point);
    }
    #endregion
    /// <summary>
    /// Gets or sets the ID left.
    /// </summary>
    /// <value>The ID left.</value>
    public string IDLeft
    {
      // A resolved object takes precedence over the stored ID, so setting IDLeft has no visible
      // effect while LeftObject is set.
      get
      {
        if (_leftObject != null)
          return _leftObject.ID;

        return _idLeft;
      }
      set
      {
        _idLeft = value;
      }
    }

    /// <summary>
    /// Gets or sets the ID right.
    /// </summary>
    /// <value>The ID right.</value>
    public string IDRight
    {
      get
      {
        if (_rightObject != null)
          return _rightObject.ID;

        return _idRight;
      }
      set
      {
        _idRight = value;
      }
    }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public void Clear()
    {
      _idLeft = null;
      _idRight = null;
      _leftObject = null;
      _rightObject = null;
      _lines.Clear();
      ClearVertices();
      ClashState = EClashState.None;
      Group = null;
    }
    /// <summary>
    /// Clears the geometry.
    /// </summary>
    public void ClearGeometry()
    {
      _lines.Clear();
      ClearVertices();
    }

    /// <summary>
    /// Resolves the references.
    /// </summary>
    /// <param name="cpiproject">The cpiproject.</param>
    public void ResolveReferences(CPI.Project cpiproject)
    {
      // Overwrites both references, setting them to null when an ID is not found or the object is
      // not a CpiObject.
      _leftObject = cpiproject.FindObject(_idLeft) as CPI.CpiObject;
      _rightObject = cpiproject.FindObject(_idRight) as CPI.CpiObject;
    }

    #region ICpiObject Members
    /// <summary>
    /// Checks whether this instance is valid. This method ignores asynchronous actions whose result
    /// is not available at this point of time.
    /// </summary>
    /// <remarks>
    /// A CPI containes has to be checked with this method to prevent state changes caused by the CPI checker.
    /// </remarks>
    /// <exception cref="T:System.InvalidOperationException"></exception>
    public override bool IsValid(ValidationContext context)
    {
      bool isValid = base.IsValid(context);
      // Both IDs are checked against a limit of 128 characters, and the key against 5. The last
      // argument differs between the IDs and the key, presumably whether empty values are
      // accepted.
      isValid &= CPI.CpiValidator.ValidateProperty(this, "IDRight", IDRight, 128, false, context);
      isValid &= CPI.CpiValidator.ValidateProperty(this, "IDLeft", IDLeft, 128, false, context);
      isValid &= CPI.CpiValidator.ValidateProperty(this, "Key", Key, 5, true, context);
      return isValid;
    }
    #endregion
  }
}
