using System;
using System.Collections.Generic;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.UnitSection;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Unit table of a model part; units are found by name ignoring case.
    /// </summary>
    public class CpiUnitSection : CpiBaseSection, ICpiUnitSection, IUnitConversion
    {
        private readonly List<IUnit> _units = new List<IUnit>();
        private readonly Dictionary<string, IUnit> _byName = new Dictionary<string, IUnit>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The units in insertion order.</summary>
        public IEnumerable<IUnit> Units
        {
            get { return _units; }
        }

        /// <summary>Adds a unit; one with the same name (ignoring case) is replaced in place.</summary>
        public void AddUnit(IUnit unit)
        {
            string key = unit.Name ?? string.Empty;
            IUnit old;
            if (_byName.TryGetValue(key, out old))
            {
                _units[_units.IndexOf(old)] = unit;
            }
            else
            {
                _units.Add(unit);
            }
            _byName[key] = unit;
        }

        /// <summary>The unit with this name (ignoring case), or null.</summary>
        public IUnit GetUnit(string name)
        {
            IUnit unit = null;
            if (name != null)
            {
                _byName.TryGetValue(name, out unit);
            }
            return unit;
        }

        /// <summary>Round mode of the unit, see UnitConversion.SearchForRoundMode.</summary>
        public ERoundMode SearchForRoundMode(string baseUnit)
        {
            return UnitConversion.SearchForRoundMode(this, baseUnit);
        }

        /// <summary>Digits of the unit, see UnitConversion.SearchForDigits.</summary>
        public byte SearchForDigits(string baseUnit)
        {
            return UnitConversion.SearchForDigits(this, baseUnit);
        }

        /// <summary>Digits mode of the unit, see UnitConversion.SearchForDigitsMode.</summary>
        public EDigitsMode SearchForDigitsMode(string baseUnit)
        {
            return UnitConversion.SearchForDigitsMode(this, baseUnit);
        }

        /// <summary>Related unit with a linear base unit, see UnitConversion.SearchForUnitWithLU.</summary>
        public string SearchForUnitWithLU(string inUnit, ref string outUnit)
        {
            return UnitConversion.SearchForUnitWithLU(this, inUnit, ref outUnit);
        }

        /// <summary>True when no unit is held.</summary>
        public override bool IsEmpty()
        {
            return _units.Count == 0;
        }
    }
}
