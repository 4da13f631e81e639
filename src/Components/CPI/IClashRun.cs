using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ClashRun.
    /// </summary>
    public interface IClashRun : ICpiObject
    {
        /// <summary>Clashes.</summary>
        IEnumerable<IClash> Clashes { get; }
    }
}
