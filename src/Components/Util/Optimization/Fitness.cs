namespace QuariNex.Components.Util.Optimization
{
    /// <summary>
    /// Result of one fitness evaluation: the value to minimise and whether the parameters were admissible.
    /// </summary>
    public class Fitness
    {
        /// <summary>The value to minimise.</summary>
        public double value;

        /// <summary>False when the evaluated parameters lie outside their limits.</summary>
        public bool isValid;
    }
}
