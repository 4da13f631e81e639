using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Visualisation
{
    /// <summary>
    /// Clipping plane given by a normal N and a distance D from the origin; Off records whether the
    /// plane is active.
    /// </summary>
    public class ClpPlane : IClpPlane
    {
        private double _d;
        private Vertex _normal;
        private bool _off;

        public ClpPlane()
        {
            
        }
        /// <summary>Initializes a new instance of the <see cref="ClpPlane"/> class.</summary>
        /// <param name="point">A <see cref="Geometry3D.Vertex"/> that faces towards the <paramref name="point"/> from the plane.</param>
        /// <param name="d">Is the distance from the origin to this plane.</param>
        /// <param name="off">Is a flag that is set to show if the plane is active or not.</param>
        public ClpPlane(Vertex point, double d, bool off)
        {
            _normal = point;
            _d = d;
            _off = off;
        }

        #region IClpPlane Members

        public double D
        {
            get { return _d; }
            set { _d = value; }
        }

        public IVector3D N
        {
            get { return _normal; }
            // A value that is not a Vertex is stored as null, so N then reads back as null.
            set { _normal = value as Vertex; }
        }

        public bool Off
        {
            get { return _off; }
            set { _off = value; }
        }

        public bool IsValid(ValidationContext context)
        {
            bool res = true;
            // Only N is validated; D and Off accept any value.
            res = CpiValidator.ValidateProperty(this, "N", N, false, context);

            return res;
        }
        #endregion
    }
}
