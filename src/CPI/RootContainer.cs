/*
 * Represents the top of a container hierarchy. It keeps a list of child containers, a 3x3 rotation
 * matrix and a 3-element translation, which start as identity and zero. MatrixRotation and
 * Translation copy values element by element between fresh arrays and the private AMatrix and
 * Vector3, so callers never hold references to the stored state. The default checks compare these
 * copies with the DefaultRootContainer constants, and ResetTransformation writes those constants
 * back through the same setters. AddContainer and RemoveContainer link child containers and also
 * maintain each child's Parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI;
using QuariNex.Components.Localization;
using QuariNex.Components.Util.VMP;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.CPI
{
  public class RootContainer : CpiObject, QuariNex.Components.CPI.IRootContainer
  {
    /// <summary>
    /// Only concrete Container instances are stored; other IContainer implementations passed to
    /// AddContainer are not listed.
    /// </summary>
    private List<Container> _containers = new List<Container>();

    private AMatrix _rot = new AMatrix(3);
    private Vector3 _translation = new Vector3();

    /// <summary>
    /// Each constructor, including the chained ones, starts the rotation at identity and the
    /// translation at zero.
    /// </summary>
    public RootContainer(string id)
      : this(id, string.Empty)
    {
      _rot.LoadIdentity();
      InitialTranslation();
    }

    public RootContainer(string id, string name)
      : base(id, name)
    {
      _rot.LoadIdentity();
      InitialTranslation();
    }

    public RootContainer():base()
    {      
        _rot.LoadIdentity();
        InitialTranslation();
    }

    public RootContainer(IInitializer initObj)
      : this(initObj.Id, initObj.Name)
    {      
      _rot.LoadIdentity();
      InitialTranslation();
    }

    /// <summary>
    /// returning allways null.
    /// Just RootContainer has no parent (container).
    /// </summary>
    public IContainerBase Parent
    {
      get { return null; }
      // Assignments are ignored, so the root always reports no parent.
      set { }
    }

    public double[,] MatrixRotation
    {
      get
      {
        // A new array is built on each read, so editing the returned array does not change the
        // stored rotation.
        double[,] ret = new double[3, 3];
        for (int m = 0; m < 3; m++)
        {
          for (int n = 0; n < 3; n++)
          {
            ret[m, n] = this._rot[m, n];
          }
        }
        return ret;
      }
      set
      {
        // Only the first 3x3 entries of value are read; a smaller array throws
        // IndexOutOfRangeException.
        for (int m = 0; m < 3; m++)
        {
          for (int n = 0; n < 3; n++)
          {            
            this._rot[m, n] = value[m,n];
          }
        }
      }
    }

    public double[] Translation
    {
      get 
      {
        double[] d = new double[3];
        for (int i = 0; i < 3; i++)
        {
          d[i] = this._translation[i];
        }
        return d;
      } 
      set
      {
        for (int i = 0; i < 3; i++)
        {          
          // value needs at least three elements; extra elements are ignored.
          this._translation[i] = value[i];
        }
      }
    }

    /// <summary>
    /// returning true if properties Translation and MatrixRotation don't have the default values
    /// </summary>
    /// <returns></returns>
    public bool IsTransformationDefined()
    {      
      // Compares with literal zero and identity rather than DefaultRootContainer; a translation of
      // (0, 0, 5) returns true here before any matrix entry is checked.
      if (this.Translation[0] != 0.0
        || this.Translation[1] != 0.0
        || this.Translation[2] != 0.0) return true;
      
      if (this.MatrixRotation[0, 0] != 1.0
        || this.MatrixRotation[0, 1] != 0.0
        || this.MatrixRotation[0, 2] != 0.0) return true;
      if (this.MatrixRotation[1, 0] != 0.0
        || this.MatrixRotation[1, 1] != 1.0
        || this.MatrixRotation[1, 2] != 0.0) return true;
      if (this.MatrixRotation[2, 0] != 0.0
        || this.MatrixRotation[2, 1] != 0.0
        || this.MatrixRotation[2, 2] != 1.0) return true;
      
      return false;
    }

    /// <summary>
    ///  resetting this.Translation and this.MatrixRotation to default values
    /// </summary>
    /// <returns></returns>
    public void ResetTransformation()
    {
      // Assigning through the setters copies the default values into the internal storage, so the
      // default arrays are not shared with this instance.
      this.Translation = DefaultRootContainer.TRANSLATION;
      this.MatrixRotation = DefaultRootContainer.MATRIXROTATION;      
    }

    /// <summary>
    /// returning true if this.MatrixRotation has the default values
    /// </summary>
    /// <returns></returns>
    public bool IsMatrixRotationDefault()
    {
      for (int row = 0; row < 3; row++)
      {
        for (int col = 0; col < 3; col++)
        {
          // Exact double comparison: an entry of 1.0000000001 instead of 1.0 already counts as
          // non-default.
          if (this.MatrixRotation[row, col] != DefaultRootContainer.MATRIXROTATION[row, col])
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// returning true if this.Translation has the default values
    /// </summary>
    /// <returns></returns>
    public bool IsTranslationDefault()
    {
      for (int i = 0; i < 3; i++)
      {
        if (this.Translation[i] != DefaultRootContainer.TRANSLATION[i])
        {
          return false;
        }
      }
      return true;
    }

    public IEnumerable<QuariNex.Components.CPI.IContainer> Containers
    {
      get { return _containers.Cast<IContainer>(); }
    }

    public void AddContainer(IContainer c)
    {
      Container container = c as Container;
      if (container != null)
      {
        _containers.Add(container);
      }
      // Parent is set even when c is not a Container and was therefore not added to the list.
      c.Parent = this;
    }

    public void RemoveContainer(IContainer c)
    {
      Container container = c as Container;
      if (container != null)
      {
        if (_containers.Contains(container))
        {
          // If the same container was added twice, List.Remove drops only its first occurrence.
          _containers.Remove(container);
        }
      }
      // Parent is cleared when it is this root container, even when the container was not held
      // here; a container owned elsewhere keeps its owner.
      if (c.Parent == this)
      {
        c.Parent = null;
      }
    }

    [Obsolete("This method is obsolete; Use property ContainersCount instead!!", false)]
    public int CountContainers()
    {
      return _containers.Count();
    }

    /// <summary>
    /// Returns the number of all containers.
    /// </summary>
    public int ContainersCount
    {
      get
      {
        return _containers.Count();
      }
    }

    public bool IsEmpty()
    {
      // An empty list yields true; otherwise every child container must report empty.
      foreach (Container cont in _containers)
      {
        if (!cont.IsEmpty()) return false;
      }
      return true;
    }

    private void InitialTranslation()
    {
      for (int i = 0; i < 3; i++)
      {
        this._translation[i] = 0;
      }
    }

    public override bool IsValid(ValidationContext context)
    {
      bool ok = base.IsValid(context);
      if (context.CanCheckHierachy)
      {
        foreach (IContainer cont in this.Containers)
        {
          // Using &= keeps every child being validated after a failure instead of stopping at the
          // first invalid one.
          ok &= cont.IsValid(context);
        }
      }
      return ok;
    }
  }
}
