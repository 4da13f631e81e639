namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Settings of the optimal oriented bounding box calculation.
    /// </summary>
    public static class OOBBCalculator
    {
        /// <summary>Default angle precision (radians) at which the box optimisation stops.</summary>
        public static double OptOBBStopCriterion { get; } = 0.001;
    }
}
