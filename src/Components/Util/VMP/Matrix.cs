using System;

namespace QuariNex.Components.Util.VMP
{
    /// <summary>
    /// Square matrix with in-place arithmetic.
    /// </summary>
    [Serializable]
    public class Matrix : AMatrix
    {
        /// <summary>Creates an n x n null matrix.</summary>
        public Matrix(int n)
            : base(n)
        {
        }

        /// <summary>Multiplies every element by f in place.</summary>
        public void Multiply(double f)
        {
            Scale(f);
        }
    }
}
