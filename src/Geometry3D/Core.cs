using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Util.VMP;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Visualisation;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Geometry3D
{
  public class Core
  {

    public enum EGeometryType : byte { NotClassified, Volume, Surface, Line, Point, Other };
  }

  public class Common
  {
    /// <summary>
    /// Sucht alle Öffnungen im gegebenen Container und gibt diese als Liste zurück
    /// </summary>
    /// <param name="container">Container, dessen Objekte auf Öffnungen überprüft werden sollen</param>
    /// <param name="positiveObjID">OPT: Die ID des Objekts, dem die Öffnungen zugewiesen sind</param>
    /// <returns></returns>
    public static HashSet<Object3D> GetOpeningsFromContainer(IContainer container, string positiveObjID)
    {
      // A set, so an object listed twice in the container is returned once.
      HashSet<Object3D> openings = new HashSet<Object3D>();
      foreach (IObject3D geo3dBase in container.Objects3D)
      {
        Object3D openingCandidate = geo3dBase as Object3D;
        if (openingCandidate != null)
        {
          // An opening is a negative object whose RefID matches; passing null matches only
          // negatives with a null RefID.
          if (openingCandidate.Negative
            && openingCandidate.RefID == positiveObjID)
            openings.Add(openingCandidate);
        }
      }
      return openings;
    }

    public static HashSet<string> GetIdsFromObjects<T>(IEnumerable<T> objects) where T : ICpiObject
    {
      HashSet<string> ids = new HashSet<string>();
      foreach (T cpiObj in objects)
      {
        ids.Add(cpiObj.ID);
      }
      return ids;
    }

    /// <summary>
    /// Only composite containers contribute, and then only their composite child containers; the
    /// top-level container's own ID is not added.
    /// </summary>
    public static HashSet<string> GetIdsFromGeometryObjects<T>(IEnumerable<T> objects) where T : ICpiObject
    {
      HashSet<string> ids = new HashSet<string>();
      foreach (T cpiObj in objects)
      {
        Container container = cpiObj as Container;
        if (container != null)
        {
          if (container.IsComposite)
          {
            List<ICpiObject> children = container.GetChildren(typeof(Object3D));
            foreach (ICpiObject child in children)
            {
              Container cChild = child as Container;
              if (cChild != null)
              {
                if (cChild.IsComposite)
                {
                  ids.Add(child.ID);
                }
              }
            }
          }
        }
        else
        {
          Object3D object3DSimple = cpiObj as Object3D;
          if (object3DSimple != null)
          {
            ids.Add(object3DSimple.ID);
          }
        }        
      }
      return ids;
    }

    public static HashSet<string> GetIdsFromPositiveObjects<T>(IEnumerable<T> objects) where T : ICpiObject
    {
      HashSet<string> ids = new HashSet<string>();
      foreach (T cpiObj in objects)
      {
        // For a composite container its own ID and all non-negative children are added;
        // non-composite containers add nothing.
        Container container = cpiObj as Container;
        if (container != null)
        {
          if (container.IsComposite)
          {
            ids.Add(container.ID);
            List<ICpiObject> children = container.GetChildren(typeof(ICpiObject));
            foreach (ICpiObject child in children)
            {
              Object3D childObject = child as Object3D;
              if (childObject == null || !childObject.Negative)
              {
              Container childContainer = child as Container;
            if (childContainer != null || childObject != null)
            {
                ids.Add(child.ID);
            }
          }
        }
        }
        }
        else
        {
          Object3D object3DSimple = cpiObj as Object3D;
          if (object3DSimple != null && !object3DSimple.Negative)
          {
            ids.Add(object3DSimple.ID);
        }
      }
      }
      return ids;
    }

    public static HashSet<string> GetIdsFromNegativeObjects<T>(IEnumerable<T> objects) where T : ICpiObject
    {
      HashSet<string> ids = new HashSet<string>();
      foreach (T cpiObj in objects)
      {
        // Containers are never counted as negative; only Object3D instances with Negative set are
        // added.
        Object3D object3DSimple = cpiObj as Object3D;
        if (object3DSimple != null && object3DSimple.Negative)
        {
          ids.Add(object3DSimple.ID);
        }
      }
      return ids;
    }

    /// <summary>
    /// Gibt alle Geometrieobjekte einer Liste von ICpiObjects aus. Composite-Objekte werden komplett ermittelt.
    /// </summary>
    /// <param name="objects"></param>
    /// <returns></returns>
    public static HashSet<Object3D> GetGeometryObjects(IEnumerable<CpiObject> objects)
    {
      HashSet<Object3D> geoObjects = new HashSet<Object3D>();
      foreach (CpiObject cpiObj in objects)
      {
        Object3D object3DSimple = cpiObj as Object3D;
        if (object3DSimple != null)
        {
          // The Contains check is redundant for a HashSet but harmless; duplicates are dropped
          // either way.
          if (!geoObjects.Contains(object3DSimple))
          {
            geoObjects.Add(object3DSimple);
          }
        }
        else
        {
          Container container = cpiObj as Container;
          if (container != null)
          {
            // Only composite containers are expanded, and only one level deep; non-composite
            // containers add nothing.
            if (container.IsComposite)
            {
              List<ICpiObject> children = container.GetChildren(typeof(Object3D));
              foreach (ICpiObject child in children)
              {
                object3DSimple = child as Object3D;
                if (object3DSimple != null)
                {
                  if (!geoObjects.Contains(object3DSimple))
                  {
                    geoObjects.Add(object3DSimple);
                  }
                }
              }
            }
          }
        }
      }
      return geoObjects;
    }

    public static bool IsCompositeOrObject3D(ICpiObject obj) 
    {
      Container container = obj as Container;
      if ((container != null && container.IsComposite) || obj is Object3D)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// True only when the direct parent is a composite container; a missing or non-container parent
    /// gives false.
    /// </summary>
    public static bool IsCompositeChild(ICpiObject obj)
    {
      Container container = obj as Container;
      Container parent = null;
      if (container != null)
      {
        parent = container.Parent as Container;
      }
      else
      {
        IObjectBase obj3D = obj as IObjectBase;
        if (obj3D != null && obj3D.Parent != null)
        {
          parent = obj3D.Parent as Container;
        }
      }

      if (parent != null)
      {
        if (!parent.IsComposite)
        {
          return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// For a container the container itself is tested; for any other object its parent is, so a
    /// top-level object without a parent gives false.
    /// </summary>
    public static bool IsNoComposite(ICpiObject obj)
    {
      Container container = obj as Container;
      if (container == null)
      {
        IObjectBase obj3D = obj as IObjectBase;
        if (obj3D != null && obj3D.Parent != null)
        {
          container = obj3D.Parent as Container;
        }
      }

      if (container != null)
      {
        if (!container.IsComposite)
        {
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// A composite counts only at the outermost composite level; one nested inside another
    /// composite returns false.
    /// </summary>
    public static bool IsComposite(ICpiObject obj)
    {
      Container container = obj as Container;
      if (container != null && container.IsComposite)
      {
        Container parent = container.Parent as Container;        
        if (parent != null)
        {
          if (!parent.IsComposite)
          {
            return true;
          }
          return false;
        }
        return true;
      }      
      return false;
    }

    public static bool IsContainerOrChild(CpiObject obj)
    {
      if (obj is Container || obj is IObjectBase)
      {        
        return true;
      }
      return false;
    }

    /// <summary>
    /// Converts a value to the base unit of the model from the given unit
    /// </summary>
    /// <param name="d"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static double ConvertToBaseUnit(double d, EUnit unit)
    {
      // Values already in the base unit are returned unchanged without looking up a scale.
      if (unit == QuariNex.Components.Model.CPI.Core.BaseUnit) return d;
      double scaleFactor = Util.Unit.Scale(unit);
      return scaleFactor * d;
    }

    /// <summary>
    /// Converts the coordinate values value to the base unit of the model from the given unit
    /// </summary>
    /// <param name="v"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static void ConvertToBaseUnit( Vertex v, EUnit unit)
    {
      // Scales the vertex in place; a null vertex is ignored here, unlike the Vector3 and Point
      // overloads.
      if ( unit == QuariNex.Components.Model.CPI.Core.BaseUnit || v == null) return;
      double scaleFactor = Util.Unit.Scale(unit);
      v.X *= scaleFactor;
      v.Y *= scaleFactor;
      v.Z *= scaleFactor;
    }

    public static void ConvertToBaseUnit(Vector3 v, EUnit unit)
    {
      if (unit == QuariNex.Components.Model.CPI.Core.BaseUnit) return;
      double scaleFactor = Util.Unit.Scale(unit);      
      v[0] *= scaleFactor;
      v[1] *= scaleFactor;
      v[2] *= scaleFactor;
    }

    public static void ConvertToBaseUnit(QuariNex.Components.Util.Geometry3D.Point v, EUnit unit)
    {
      if (unit == QuariNex.Components.Model.CPI.Core.BaseUnit) return;
      double scaleFactor = Util.Unit.Scale(unit);
      v[0] *= scaleFactor;
      v[1] *= scaleFactor;
      v[2] *= scaleFactor;
    }

    /// <summary>
    /// Determines the rotational transformation (matrix) and scalation (translation vector) 
    /// of the passed in object3D's root container
    /// </summary>
    /// <param name="object3D"></param>    
    /// <param name="rotationMatrix"></param>
    /// <param name="translationVector"></param>
    /// 
    public static void GetRootContainerTransformation(IObject3D object3D, out AMatrix rotationMatrix, out QuariNex.Components.Util.Geometry3D.Point translationVector)
    {
      rotationMatrix = null;
      translationVector = null;
      bool transformationExists = false;
      // Walks up to the topmost parent; only that one is checked, and only when it is a
      // RootContainer.
      for (IContainerBase parent = object3D.Parent; parent != null; parent = parent.Parent)
      {
        if (parent.Parent == null)
        {
          RootContainer rootContainer = parent as RootContainer;
          if (rootContainer != null)
          {
            // Outputs stay null when the root has the default rotation and translation, so callers
            // must check for null before applying them.
            transformationExists = !rootContainer.IsMatrixRotationDefault() || !rootContainer.IsTranslationDefault();
            if (!transformationExists) break;
            rotationMatrix = new AMatrix(3);
            // Copied into a new matrix so the caller can change it without touching the root
            // container.
            rotationMatrix.CopyFrom(rootContainer.MatrixRotation);
            translationVector = new QuariNex.Components.Util.Geometry3D.Point(rootContainer.Translation[0], rootContainer.Translation[1], rootContainer.Translation[2]);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Adds a Material to the MaterialSection with the given materialSection.
    /// If the material already exists in the materialSection, the existing material instance is returned.
    /// If the material does not exist the material with default values is returned.
    /// </summary>
    /// <param name="materialSection">ICpiMaterialSection where to add the material.</param>
    /// <param name="mType">What material should be added.</param>    
    /// <returns>Material added.</returns>
    public static Material AddDefaultMaterialToMaterialSection(ICpiMaterialSection materialSection, QuariNex.Components.CPI.Common.EMaterialType mType)
    {
      // if you want new materials with name "default-cpimat" just rename "matNameToUse" with "default-cpimat1"
      string matNameToUse = null;
      switch (mType)
      {
        case EMaterialType.Default: matNameToUse = "default-cpimat"; break;
        case EMaterialType.Negative: matNameToUse = "default-cpimat-negative"; break;
        case EMaterialType.Space: matNameToUse = "default-cpimat-space"; break;
      }
      
      // Material types other than the three handled yield null, with no material created.
      if (matNameToUse == null) return null;
      
      Material mat = null;
      // A null section is allowed; a new material is then built and returned without being stored.
      if (materialSection != null) mat = materialSection.FindMaterial(matNameToUse) as Material;

      if (mat == null)
      {
        string matColName = matNameToUse;

        mat = new Material(matNameToUse, matColName);
        // Every default material is half transparent; only the diffuse and ambient colour differ
        // by type.
        mat.Transparency = 0.5f;
        mat.TextureFilename = "";

        switch(mType)
        {
          case EMaterialType.Default:
            Color rgbCol = new Color(0, 255, 0, 1);
            mat.Diffuse = rgbCol;
            mat.Ambient = rgbCol;
            break;
          case EMaterialType.Negative:
            rgbCol = new Color(255, 0, 0, 1.0f);
            mat.Diffuse = rgbCol;
            mat.Ambient = rgbCol;
            break;
          case EMaterialType.Space:
            rgbCol = new Color(0, 0, 255, 1.0f);
            mat.Diffuse = rgbCol;
            mat.Ambient = rgbCol;
            break;
        }

        if (mat != null && materialSection != null)
          materialSection.AddMaterial(mat);
      }

      return mat;
    }


    /// <summary>
    /// Adds a Material to the MaterialSection with the given materialSection.
    /// If the material already exists in the materialSection, the existing material instance is returned.
    /// If the material does not exist the material with default values is returned.
    /// </summary>
    /// <param name="materialSection">ICpiMaterialSection where to add the material.</param>
    /// <param name="colorAsHexString">What material should be added.</param>    
    /// <returns>Material added.</returns>
    public static Material AddMaterialToMaterialSection(ICpiMaterialSection materialSection, string colorAsHexString)
    {
      // if you want new materials with name "cpiMat" just rename "matNameToUse" with "cpiMat1" etc
      string matNameToUse = "cpiMat-" + colorAsHexString;
      // Unlike the default variant, a null material section is not handled here.
      Material mat = (materialSection.FindMaterial(matNameToUse) as Material);

      if (mat == null)
      {
        string matColName = matNameToUse;

        mat = new Material(matNameToUse, matColName);        
        mat.Transparency = 0.5f;
        mat.TextureFilename = "";
        int r = 0;
        int g = 255;
        int b = 0;
        // Start values used when the string cannot be parsed: green and fully opaque, keeping the
        // name built from the bad string.
        float trans = 0;
        try
        {
          // Alpha - all others are 0
          string alphaString = colorAsHexString.Substring(0, 2);
          string redString = colorAsHexString.Substring(2, 2);
          string greenString = colorAsHexString.Substring(4, 2);
          string blueString = colorAsHexString.Substring(6, 2);

          // If parsing fails part way, channels parsed so far are kept and the rest stay at the
          // start values.
          r = Convert.ToInt32(redString, 16);
          g = Convert.ToInt32(greenString, 16);
          b = Convert.ToInt32(blueString, 16);
          float alpha = (Convert.ToInt32(alphaString, 16) / 255f);
          //Hex-Alpha is in between (nearly) opaque=0 and 1=transparent. So we need to invert it:
          trans = 1 - alpha;
        }
        catch
        {
        }

        Color rgbCol = new Color(r, g, b, 1);
        mat.Diffuse = rgbCol;
        mat.Ambient = rgbCol;
        // Overrides the 0.5 set above; transparency comes solely from the hex alpha.
        mat.Transparency = trans;

        if (mat != null)
          materialSection.AddMaterial(mat);
      }

      return mat;
    }

  }

}
