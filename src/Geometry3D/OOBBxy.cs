/*
 * Extends an oriented bounding box with a height and with lazily built views of its origin as a 3D
 * vertex and of its first two axes as 2D vectors. Only X and Y of each axis are kept. The cached
 * values are created on first read from the base box. Both CopyFrom overloads clear them, so the
 * next read rebuilds them from the copied box.
 */
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Model.Geometry2D;
using QuariNex.Components.Util;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Geometry3D
{
    public class OOBBxy : OBoundingBox, IOOBBxy
    {
        public OOBBxy()
        { }

        /// <summary>Copies the box; origin and axes are taken anew from it.</summary>
        public override void CopyFrom(OBoundingBox box)
        {
            _origin = null;
            _axis1 = null;
            _axis2 = null;
            base.CopyFrom(box);
        }

        public void CopyFrom(OOBBxy oobbxy)
        {
            _origin = null;
            _axis1 = null;
            _axis2 = null;

            // The cast selects the OBoundingBox overload; without it this call would resolve to
            // this method again and recurse without end.
            this.CopyFrom((OBoundingBox)oobbxy);
            this.Height = oobbxy.Height;
        }

        double _height; public double Height { get { return _height; } set { _height = value; } }
        IVertex _origin;
        public IVertex Origin
        {
            get
            {
                if (_origin == null)
                {
                    _origin = new Vertex(this.OriginAsVector.X, this.OriginAsVector.Y, this.OriginAsVector.Z);
                }
                return _origin;
            }
            // A value set here is only cached; it does not change the base box and is discarded by
            // the next CopyFrom.
            set { _origin = value; }
        }

        IVector2D _axis2;
        public IVector2D Axis1
        {
            get
            {
                if (_axis1 == null)
                {
                    _axis1 = new QuariNex.Components.Model.Geometry2D.Vertex(this.Axis(0).X, this.Axis(0).Y);
                }
                return _axis1;
            }
            set { _axis1 = value; }
        }
        IVector2D _axis1;
        public IVector2D Axis2
        {
            get
            {
                if(_axis2 == null)
                {
                    _axis2 = new QuariNex.Components.Model.Geometry2D.Vertex(this.Axis(1).X, this.Axis(1).Y);
                }
                return _axis2;
            }
            set { _axis2 = value; }
        }
    }
}
