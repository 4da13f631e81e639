using System;
using QuariNex.Components.Util;

namespace QuariNex.Components.Util.VMP
{
    /// <summary>
    /// Mutable 3D vector; the in-place methods change this instance, the operators return new vectors.
    /// </summary>
    [Serializable]
    public class Vector3
    {
        private const double Tiny = 1e-12;
        private readonly double[] _v = new double[3];

        /// <summary>Creates the null vector.</summary>
        public Vector3()
        {
        }

        /// <summary>Copy constructor.</summary>
        public Vector3(Vector3 v)
        {
            CopyFrom(v);
        }

        /// <summary>Creates a vector from its components.</summary>
        public Vector3(double x, double y, double z)
        {
            _v[0] = x;
            _v[1] = y;
            _v[2] = z;
        }

        /// <summary>X component.</summary>
        public double X
        {
            get { return _v[0]; }
        }

        /// <summary>Y component.</summary>
        public double Y
        {
            get { return _v[1]; }
        }

        /// <summary>Z component.</summary>
        public double Z
        {
            get { return _v[2]; }
        }

        /// <summary>Component 0..2 (X, Y, Z).</summary>
        public double this[int i]
        {
            get { return _v[i]; }
            set { _v[i] = value; }
        }

        /// <summary>Length of the vector.</summary>
        public double Quantity
        {
            get { return Math.Sqrt(DotProduct(this)); }
        }

        /// <summary>Copies the components of v into this vector.</summary>
        public void CopyFrom(Vector3 v)
        {
            _v[0] = v._v[0];
            _v[1] = v._v[1];
            _v[2] = v._v[2];
        }

        /// <summary>Scalar product.</summary>
        public double DotProduct(Vector3 v)
        {
            return _v[0] * v._v[0] + _v[1] * v._v[1] + _v[2] * v._v[2];
        }

        /// <summary>Cosine of the angle between this vector and v; 0 if one of them is a null vector.</summary>
        public double CosAngleBetween(Vector3 v)
        {
            double q = Quantity * v.Quantity;
            if (q < Tiny)
            {
                return 0;
            }
            return Math.Max(-1.0, Math.Min(1.0, DotProduct(v) / q));
        }

        /// <summary>True if v points along the same line (either direction) within Eps.CosAngle; normalized tells that both are unit vectors.</summary>
        public bool IsCollinear(Vector3 v, bool normalized)
        {
            if (IsNullVector() || v.IsNullVector())
            {
                return false;
            }
            double cos = normalized ? DotProduct(v) : CosAngleBetween(v);
            return 1 - Math.Abs(cos) < Eps.CosAngle;
        }

        /// <summary>Component-wise compare within Eps.Point.</summary>
        public bool IsEqual(Vector3 v)
        {
            return IsEqual(v, Eps.Point);
        }

        /// <summary>Component-wise compare within eps.</summary>
        public bool IsEqual(Vector3 v, double eps)
        {
            return Math.Abs(_v[0] - v._v[0]) <= eps && Math.Abs(_v[1] - v._v[1]) <= eps && Math.Abs(_v[2] - v._v[2]) <= eps;
        }

        /// <summary>True if the vector has (practically) zero length.</summary>
        public bool IsNullVector()
        {
            return Quantity < Tiny;
        }

        /// <summary>Adds v to this vector.</summary>
        public void MoveBy(Vector3 v)
        {
            MoveBy(v._v[0], v._v[1], v._v[2]);
        }

        /// <summary>Adds (x, y, z) to this vector.</summary>
        public void MoveBy(double x, double y, double z)
        {
            _v[0] += x;
            _v[1] += y;
            _v[2] += z;
        }

        /// <summary>Returns a new vector scaled by f; this vector is unchanged.</summary>
        public Vector3 Multiply_(double f)
        {
            return new Vector3(_v[0] * f, _v[1] * f, _v[2] * f);
        }

        /// <summary>Scales this vector to length 1 (a null vector stays null) and returns it.</summary>
        public Vector3 Normalize()
        {
            double q = Quantity;
            if (q >= Tiny)
            {
                _v[0] /= q;
                _v[1] /= q;
                _v[2] /= q;
            }
            return this;
        }

        /// <summary>Rotates this vector about the global X axis by angle (degrees, right-hand rule).</summary>
        public void RotateX(double angle)
        {
            Rotate(angle, 1, 2);
        }

        /// <summary>Rotates this vector about the global Y axis by angle (degrees, right-hand rule).</summary>
        public void RotateY(double angle)
        {
            Rotate(angle, 2, 0);
        }

        /// <summary>Rotates this vector about the global Z axis by angle (degrees, right-hand rule).</summary>
        public void RotateZ(double angle)
        {
            Rotate(angle, 0, 1);
        }

        /// <summary>Sum of two vectors.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a._v[0] + b._v[0], a._v[1] + b._v[1], a._v[2] + b._v[2]);
        }

        /// <summary>Difference of two vectors.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a._v[0] - b._v[0], a._v[1] - b._v[1], a._v[2] - b._v[2]);
        }

        /// <summary>Vector scaled by f.</summary>
        public static Vector3 operator *(Vector3 a, double f)
        {
            return a.Multiply_(f);
        }

        // rotates the (i, j) components, i.e. about the third axis, i -> j being positive
        private void Rotate(double degrees, int i, int j)
        {
            double rad = degrees * Math.PI / 180.0;
            double c = Math.Cos(rad);
            double s = Math.Sin(rad);
            double a = _v[i];
            double b = _v[j];
            _v[i] = c * a - s * b;
            _v[j] = s * a + c * b;
        }
    }
}
