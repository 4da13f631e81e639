namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Default transformation of a root container: identity rotation and zero translation.
    /// </summary>
    public static class DefaultRootContainer
    {
        /// <summary>A new 3x3 identity rotation matrix.</summary>
        public static double[,] MATRIXROTATION
        {
            get { return new double[,] { { 1.0, 0.0, 0.0 }, { 0.0, 1.0, 0.0 }, { 0.0, 0.0, 1.0 } }; }
        }

        /// <summary>A new zero translation vector (x, y, z).</summary>
        public static double[] TRANSLATION
        {
            get { return new double[] { 0.0, 0.0, 0.0 }; }
        }
    }
}
