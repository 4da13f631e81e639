using System;

namespace QuariNex.Components.Util.VMP
{
    /// <summary>
    /// Square n x n matrix of doubles.
    /// </summary>
    [Serializable]
    public class AMatrix
    {
        private readonly int _n;
        private readonly double[,] _m;

        /// <summary>Creates an n x n null matrix.</summary>
        public AMatrix(int n)
        {
            _n = n;
            _m = new double[n, n];
        }

        /// <summary>Element in row r, column c.</summary>
        public double this[int r, int c]
        {
            get { return _m[r, c]; }
            set { _m[r, c] = value; }
        }

        /// <summary>Determinant (Gaussian elimination with partial pivoting).</summary>
        public double Determinant
        {
            get
            {
                double[,] a = (double[,])_m.Clone();
                double det = 1;
                for (int k = 0; k < _n; k++)
                {
                    int pivot = k;
                    for (int r = k + 1; r < _n; r++)
                    {
                        if (Math.Abs(a[r, k]) > Math.Abs(a[pivot, k]))
                        {
                            pivot = r;
                        }
                    }
                    if (a[pivot, k] == 0)
                    {
                        return 0;
                    }
                    if (pivot != k)
                    {
                        for (int c = 0; c < _n; c++)
                        {
                            double t = a[k, c];
                            a[k, c] = a[pivot, c];
                            a[pivot, c] = t;
                        }
                        det = -det;
                    }
                    det *= a[k, k];
                    for (int r = k + 1; r < _n; r++)
                    {
                        double f = a[r, k] / a[k, k];
                        for (int c = k; c < _n; c++)
                        {
                            a[r, c] -= f * a[k, c];
                        }
                    }
                }
                return det;
            }
        }

        /// <summary>Sets this matrix to the identity.</summary>
        public void LoadIdentity()
        {
            for (int r = 0; r < _n; r++)
            {
                for (int c = 0; c < _n; c++)
                {
                    _m[r, c] = r == c ? 1 : 0;
                }
            }
        }

        /// <summary>Copies the upper-left n x n elements of m (m must be at least that large).</summary>
        public void CopyFrom(double[,] m)
        {
            for (int r = 0; r < _n; r++)
            {
                for (int c = 0; c < _n; c++)
                {
                    _m[r, c] = m[r, c];
                }
            }
        }

        /// <summary>Multiplies every element by f (used by Matrix).</summary>
        private protected void Scale(double f)
        {
            for (int r = 0; r < _n; r++)
            {
                for (int c = 0; c < _n; c++)
                {
                    _m[r, c] *= f;
                }
            }
        }
    }
}
