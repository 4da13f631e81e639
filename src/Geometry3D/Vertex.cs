/*
 * A 3-D point that satisfies IVertex and IVector3D by forwarding each vector member to the
 * coordinates and indexer it inherits from Point.
 */
namespace QuariNex.Components.Model.Geometry3D;

using System;
using QuariNex.Components.CPI;
using QuariNex.Components.Util.Geometry3D;

[Serializable]
public class Vertex : Point, IVertex, IVector3D
{
  public Vertex() : base()
  {
  }

  public Vertex(double x, double y, double z)
    : base(x, y, z)
  {
  }

  /// <summary>
  /// The initializer is not read; base() runs implicitly, so this matches the parameterless
  /// constructor.
  /// </summary>
  public Vertex(IInitializer initializer)
  {
  }

  /// <summary>
  /// A null argument throws NullReferenceException.
  /// </summary>
  public void CopyFrom(IVector3D v)
  {
    X = v.X;
    Y = v.Y;
    Z = v.Z;
  }

  /// <summary>
  /// Equality and hashing stay with Point, so a vertex compares as its base point does.
  /// </summary>
  public override bool Equals(object obj)
  {
    return base.Equals(obj);
  }

  public override int GetHashCode()
  {
    return base.GetHashCode();
  }

  #region IVector3D Members
  double IVector3D.X
  {
    get
    {
      return X;
    }
    set
    {
      X = value;
    }
  }

  double IVector3D.Y
  {
    get
    {
      return Y;
    }
    set
    {
      Y = value;
    }
  }

  double IVector3D.Z
  {
    get
    {
      return Z;
    }
    set
    {
      Z = value;
    }
  }

  /// <summary>
  /// Which indexes are valid is decided by Point's indexer.
  /// </summary>
  double IVector3D.this[int index]
  {
    get
    {
      return this[index];
    }
    set
    {
      this[index] = value;
    }
  }
  #endregion
}
