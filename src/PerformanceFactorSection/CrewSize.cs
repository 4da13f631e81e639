using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.PerformanceFactorSection
{
    /// <summary>
    /// Aus einer Komponente dürfen MIN und MAX Werte entnommen werden
    /// </summary>
    public class CrewSize : QuariNex.Components.CPI.ICrewSize
    {
        /// <summary>
        /// Null means the bound is not given; Min and Max are not checked against each other.
        /// </summary>
        private uint? _min;
        public uint? Min
        { 
            get { return _min; }
            set { _min = value; }
        }

        private uint? _max;
        public uint? Max
        { 
            get { return _max; }
            set { _max = value; }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public CrewSize()
        {

        }
      
        /// <summary>
        /// Konstruktor
        /// </summary>
        public CrewSize(uint? min, uint? max)
        {
            _min = min;
            _max = max;
        }
    }
}
