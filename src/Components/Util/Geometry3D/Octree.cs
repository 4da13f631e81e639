using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Point index with snapping tolerance: points within eps are one point, so inserting shares
    /// vertices. Also computes axis-aligned and oriented bounding boxes of its points.
    /// </summary>
    [Serializable]
    public class Octree : OctreeChild
    {
        private const int Starts = 3;

        /// <summary>Creates an empty octree with tolerance eps and cell precision prec (decimal digits).</summary>
        public Octree(double eps, int prec) : base(eps, prec)
        {
        }

        /// <summary>Number of stored points.</summary>
        public int Count
        {
            get { return Stored.Count; }
        }

        /// <summary>When set, inserting a point that is not yet stored throws InvalidOperationException.</summary>
        public bool IsReadOnly { get; set; }

        /// <summary>Smallest z of the stored points (0 when empty).</summary>
        public double MinZ
        {
            get { return Stored.Count == 0 ? 0 : Stored.Min(p => p.Z); }
        }

        /// <summary>Largest z of the stored points (0 when empty).</summary>
        public double MaxZ
        {
            get { return Stored.Count == 0 ? 0 : Stored.Max(p => p.Z); }
        }

        /// <summary>Default tolerance for coordinates in unit u: Eps.Point (centimetres) converted to u.</summary>
        public static double DefaultEps(EUnit u)
        {
            return u == EUnit.unknown ? Eps.Point : Eps.Point / Unit.Scale(u);
        }

        /// <summary>Default precision for unit u: the decimal digits that resolve DefaultEps(u).</summary>
        public static int DefaultPrec(EUnit u)
        {
            return Math.Max(0, (int)Math.Ceiling(-Math.Log10(DefaultEps(u)) - 1e-9));
        }

        /// <summary>Returns the stored point within eps of p; otherwise stores p and returns it.</summary>
        public Point Insert(Point p)
        {
            if (IsReadOnly)
            {
                Point found = Find(p);
                if (found == null)
                {
                    throw new InvalidOperationException("The octree is read-only.");
                }
                return found;
            }
            return InsertPoint(p);
        }

        /// <summary>The stored point within eps of p, or null.</summary>
        public Point Find(Point p)
        {
            return FindPoint(p.X, p.Y, p.Z);
        }

        /// <summary>The stored point within eps of (x, y, z), or null.</summary>
        public Point Find(double x, double y, double z)
        {
            return FindPoint(x, y, z);
        }

        /// <summary>A new list of the stored points in insertion order.</summary>
        public List<Point> AsList()
        {
            return new List<Point>(Stored);
        }

        /// <summary>Sets bb to the axis-aligned box of the stored points (empty box when there are none).</summary>
        public void CalculateBoundingBox(BoundingBox bb)
        {
            bb.Init();
            foreach (Point p in Stored)
            {
                bb.Add(p);
            }
        }

        /// <summary>
        /// The box of the stored points whose edges follow the columns of Rz(a1) Ry(a2) Rx(a3)
        /// (angles in radians).
        /// </summary>
        public OBoundingBox CalcOBB(double a1, double a2, double a3)
        {
            return Box(Coords(), Euler(a1, a2, a3));
        }

        /// <summary>The smallest oriented box of the stored points; prec is the angle precision in radians.</summary>
        public OBoundingBox CalcOptOBB(double prec)
        {
            return Optimize(prec, false);
        }

        /// <summary>The smallest box of the stored points turned only about Z; prec is the angle precision in radians.</summary>
        public OBoundingBox CalcOptOBBxy(double prec)
        {
            return Optimize(prec, true);
        }

        // Coarse grid over the angles, then from the best few grid points a local search that turns
        // the box about its own axes, halving the step down to prec. Minimises the volume of the box
        // grown by eps on each size, so flat or thin point sets still get their tightest outline.
        private OBoundingBox Optimize(double prec, bool xyOnly)
        {
            double[] c = Coords();
            int n = xyOnly ? 36 : 12;
            double step = (xyOnly ? Math.PI / 2 : Math.PI) / n;
            List<KeyValuePair<double, double[][]>> grid = new List<KeyValuePair<double, double[][]>>();
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < (xyOnly ? 1 : n); j++)
                {
                    for (int k = 0; k < (xyOnly ? 1 : n / 2); k++)
                    {
                        double[][] a = Euler(i * step, j * step, k * step);
                        grid.Add(new KeyValuePair<double, double[][]>(Fit(c, a), a));
                    }
                }
            }
            double[][] best = null;
            double bestF = double.MaxValue;
            prec = Math.Max(prec, 1e-12);
            foreach (KeyValuePair<double, double[][]> start in grid.OrderBy(g => g.Key).Take(Starts))
            {
                double[][] a = start.Value;
                double f = start.Key;
                double s = step / 2;
                for (int it = 0; s >= prec && it < 100000; it++)
                {
                    bool moved = false;
                    for (int k = xyOnly ? 2 : 0; k < 3; k++)
                    {
                        for (int sign = 1; sign >= -1; sign -= 2)
                        {
                            double[][] b = Turn(a, k, sign * s);
                            double g = Fit(c, b);
                            if (g < f)
                            {
                                a = b;
                                f = g;
                                moved = true;
                            }
                        }
                    }
                    if (!moved)
                    {
                        s /= 2;
                    }
                }
                if (f < bestF)
                {
                    bestF = f;
                    best = a;
                }
            }
            return Box(c, best);
        }

        private double[] Coords()
        {
            double[] c = new double[Stored.Count * 3];
            for (int i = 0; i < Stored.Count; i++)
            {
                c[3 * i] = Stored[i].X;
                c[3 * i + 1] = Stored[i].Y;
                c[3 * i + 2] = Stored[i].Z;
            }
            return c;
        }

        // unit axes a[0..2] = columns of Rz(a1) Ry(a2) Rx(a3)
        private static double[][] Euler(double a1, double a2, double a3)
        {
            double ca = Math.Cos(a1), sa = Math.Sin(a1), cb = Math.Cos(a2), sb = Math.Sin(a2), cg = Math.Cos(a3), sg = Math.Sin(a3);
            return new[]
            {
                new[] { ca * cb, sa * cb, -sb },
                new[] { ca * sb * sg - sa * cg, sa * sb * sg + ca * cg, cb * sg },
                new[] { ca * sb * cg + sa * sg, sa * sb * cg - ca * sg, cb * cg }
            };
        }

        // the axes turned by t radians about axis k (right-hand rule)
        private static double[][] Turn(double[][] a, int k, double t)
        {
            int i = (k + 1) % 3, j = (k + 2) % 3;
            double co = Math.Cos(t), si = Math.Sin(t);
            double[][] b = new double[3][];
            b[k] = a[k];
            b[i] = new double[3];
            b[j] = new double[3];
            for (int m = 0; m < 3; m++)
            {
                b[i][m] = co * a[i][m] + si * a[j][m];
                b[j][m] = co * a[j][m] - si * a[i][m];
            }
            return b;
        }

        // lowest and highest projection of the points on each axis
        private static void Extents(double[] c, double[][] a, double[] min, double[] max)
        {
            double ux = a[0][0], uy = a[0][1], uz = a[0][2], vx = a[1][0], vy = a[1][1], vz = a[1][2], wx = a[2][0], wy = a[2][1], wz = a[2][2];
            double lu = double.MaxValue, lv = double.MaxValue, lw = double.MaxValue, hu = -double.MaxValue, hv = -double.MaxValue, hw = -double.MaxValue;
            for (int p = 0; p < c.Length; p += 3)
            {
                double x = c[p], y = c[p + 1], z = c[p + 2];
                double du = x * ux + y * uy + z * uz, dv = x * vx + y * vy + z * vz, dw = x * wx + y * wy + z * wz;
                if (du < lu) lu = du;
                if (du > hu) hu = du;
                if (dv < lv) lv = dv;
                if (dv > hv) hv = dv;
                if (dw < lw) lw = dw;
                if (dw > hw) hw = dw;
            }
            min[0] = lu;
            min[1] = lv;
            min[2] = lw;
            max[0] = hu;
            max[1] = hv;
            max[2] = hw;
        }

        private double Fit(double[] c, double[][] a)
        {
            double[] min = new double[3], max = new double[3];
            Extents(c, a, min, max);
            double e = Tolerance;
            return (max[0] - min[0] + e) * (max[1] - min[1] + e) * (max[2] - min[2] + e);
        }

        private static OBoundingBox Box(double[] c, double[][] a)
        {
            OBoundingBox box = new OBoundingBox();
            if (c.Length == 0)
            {
                return box;
            }
            double[] min = new double[3], max = new double[3];
            Extents(c, a, min, max);
            for (int m = 0; m < 3; m++)
            {
                box.OriginAsVector[m] = min[0] * a[0][m] + min[1] * a[1][m] + min[2] * a[2][m];
                for (int k = 0; k < 3; k++)
                {
                    box.Axis(k)[m] = a[k][m] * (max[k] - min[k]);
                }
            }
            return box;
        }
    }
}
