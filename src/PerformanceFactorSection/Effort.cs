/*
 * Holds an effort range as an optional minimum and maximum plus a unit string. Validation passes
 * only Unit to CpiValidator, with a limit of 50, so Min and Max are never checked, even when both
 * are null or Min exceeds Max.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.PerformanceFactorSection
{
    public class Effort : IEffort
    {
        private double? _min;
        private double? _max;
        private string _unit;

        public double? Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double? Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Leaves Min, Max and Unit null. The other constructor always sets both bounds to values.
        /// </summary>
        public Effort()
        {}
        public Effort(double min, double max, string unit)
        {
            _min = min;
            _max = max;
            _unit = unit;
        }

        public bool IsValid(ValidationContext context)
        {
            return CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);
        }
    }
}
