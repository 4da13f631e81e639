using System;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Oriented bounding box: an origin corner plus three edge vectors whose lengths are the box's sizes.
    /// </summary>
    [Serializable]
    public class OBoundingBox
    {
        private readonly Vector3 _origin = new Vector3();
        private readonly Vector3[] _axes = { new Vector3(), new Vector3(), new Vector3() };

        /// <summary>Creates an empty box at (0, 0, 0).</summary>
        public OBoundingBox()
        {
        }

        /// <summary>The origin corner (live vector: changing it moves the box).</summary>
        public Vector3 OriginAsVector
        {
            get { return _origin; }
        }

        /// <summary>Centre of the box.</summary>
        public Point Center
        {
            get
            {
                Vector3 c = _origin + (_axes[0] + _axes[1] + _axes[2]) * 0.5;
                return new Point(c.X, c.Y, c.Z);
            }
        }

        /// <summary>Volume: product of the edge lengths.</summary>
        public double Volume
        {
            get { return _axes[0].Quantity * _axes[1].Quantity * _axes[2].Quantity; }
        }

        /// <summary>Edge vector i (0..2), live; its length is the box size along it.</summary>
        public Vector3 Axis(int i)
        {
            return _axes[i];
        }

        /// <summary>Sets the origin corner.</summary>
        public void SetOrigin(double x, double y, double z)
        {
            _origin[0] = x;
            _origin[1] = y;
            _origin[2] = z;
        }

        /// <summary>Copies origin and axes of other into this box.</summary>
        public virtual void CopyFrom(OBoundingBox other)
        {
            _origin.CopyFrom(other._origin);
            for (int i = 0; i < 3; i++)
            {
                _axes[i].CopyFrom(other._axes[i]);
            }
        }

        /// <summary>
        /// Turns the box about its centre so that its edges run along the global axes, keeping its
        /// sizes; each edge goes to the global axis it is closest to, Axis(g) then points along +g.
        /// </summary>
        public void AlignToGlobalAxes()
        {
            Point c = Center;
            double[] len = new double[3];
            int[] target = { -1, -1, -1 };
            bool[] used = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                len[i] = _axes[i].Quantity;
            }
            for (int n = 0; n < 3; n++)
            {
                int bi = -1, bg = -1;
                double best = -1;
                for (int i = 0; i < 3; i++)
                {
                    for (int g = 0; g < 3 && target[i] < 0; g++)
                    {
                        double v = used[g] ? -1 : (len[i] > 0 ? Math.Abs(_axes[i][g]) / len[i] : 0);
                        if (v > best)
                        {
                            best = v;
                            bi = i;
                            bg = g;
                        }
                    }
                }
                target[bi] = bg;
                used[bg] = true;
            }
            for (int i = 0; i < 3; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    _axes[target[i]][k] = k == target[i] ? len[i] : 0;
                }
            }
            for (int k = 0; k < 3; k++)
            {
                _origin[k] = c[k] - _axes[k][k] / 2;
            }
        }

        /// <summary>
        /// Enlarges the box by different amounts on each side: right/left along Axis(0), back/front
        /// along Axis(1), top/bottom along Axis(2) (positive side first).
        /// </summary>
        public void IncreaseAsym(double right, double left, double back, double front, double top, double bottom)
        {
            double[] plus = { right, back, top };
            double[] minus = { left, front, bottom };
            for (int i = 0; i < 3; i++)
            {
                Vector3 d = new Vector3(_axes[i]).Normalize();
                if (d.IsNullVector())
                {
                    d[i] = 1;
                }
                _origin.MoveBy(d * -minus[i]);
                _axes[i].MoveBy(d * (plus[i] + minus[i]));
            }
        }

        /// <summary>
        /// The 8 corners: [0] origin, [1] +a0, [2] +a0+a1, [3] +a1, and [4..7] the same shifted by a2.
        /// </summary>
        public Point[] PointsAsArray()
        {
            Point[] p = new Point[8];
            for (int i = 0; i < 8; i++)
            {
                bool a = i % 4 == 1 || i % 4 == 2;
                bool b = i % 4 >= 2;
                Vector3 v = new Vector3(_origin);
                if (a)
                {
                    v.MoveBy(_axes[0]);
                }
                if (b)
                {
                    v.MoveBy(_axes[1]);
                }
                if (i >= 4)
                {
                    v.MoveBy(_axes[2]);
                }
                p[i] = new Point(v.X, v.Y, v.Z);
            }
            return p;
        }

        /// <summary>Rotates the box about the global X axis through (0, 0, 0) by angle (degrees).</summary>
        public void RotateX(double angle)
        {
            _origin.RotateX(angle);
            foreach (Vector3 v in _axes)
            {
                v.RotateX(angle);
            }
        }

        /// <summary>Rotates the box about the global Y axis through (0, 0, 0) by angle (degrees).</summary>
        public void RotateY(double angle)
        {
            _origin.RotateY(angle);
            foreach (Vector3 v in _axes)
            {
                v.RotateY(angle);
            }
        }

        /// <summary>Rotates the box about the global Z axis through (0, 0, 0) by angle (degrees).</summary>
        public void RotateZ(double angle)
        {
            _origin.RotateZ(angle);
            foreach (Vector3 v in _axes)
            {
                v.RotateZ(angle);
            }
        }
    }
}
