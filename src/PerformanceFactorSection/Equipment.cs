/*
 * Holds a piece of equipment's name, its description, and a minimum and maximum count as plain
 * settable properties for the IEquipment interface.
 */
namespace QuariNex.Components.Model.PerformanceFactorSection
{
    public class Equipment : QuariNex.Components.CPI.IEquipment
    {
        private string _description;
        public string Description
        { 
            get { return _description; }
            set { _description = value; }
        }
        
        private string _name;        
        public string Name
        { 
            get { return _name; }
            set { _name = value; }
        }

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
        public Equipment()
        {

        }
      
        /// <summary>
        /// Konstruktor
        /// </summary>
        public Equipment(string name, string description, uint min, uint max)
        {
            this._name = name;
            this._description = description;
            // The non-nullable uint arguments are stored into nullable fields. This constructor
            // therefore always sets Min and Max, while the parameterless one leaves them null.
            this._min = min;
            this._max = max;
        }


    }
}
