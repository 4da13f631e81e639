using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiUnitSection.
    /// </summary>
    public interface ICpiUnitSection
    {
        /// <summary>Adds a unit (replaces one with the same name).</summary>
        void AddUnit(IUnit unit);
        /// <summary>GetUnit.</summary>
        IUnit GetUnit(string name);
        /// <summary>Units.</summary>
        IEnumerable<IUnit> Units { get; }
    }
}
