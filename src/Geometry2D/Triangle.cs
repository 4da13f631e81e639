/*
 * Makes the utility-library triangle usable as a model IObject by giving each instance its own
 * MetaObject, created in the constructor and returned by the MetaObject property.
 */
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Model.ModelBase;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Geometry2D
{
  public partial class Triangle : QuariNex.Components.Util.Geometry2D.Triangle, IObject, ITriangle2D
  {
    private MetaObject _metaObject;

    public Triangle(Vertex v1, Vertex v2, Vertex v3) : base(v1, v2, v3) 
    {
      _metaObject = new MetaObject(this);
    }

    public Triangle(string id, Vertex v1, Vertex v2, Vertex v3) : base(v1, v2, v3) 
    {
      // Differs from the other constructor only in passing the caller's id to MetaObject.
      _metaObject = new MetaObject(this, id);
    }

    #region IObject Member

    public MetaObject MetaObject
    {
      get
      {
        return _metaObject;
      }
    }
    #endregion
  }
}
