using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Solid.
    /// </summary>
    public interface ISolid
    {
        /// <summary>Faces.</summary>
        IEnumerable<IFace> Faces { get; }
        /// <summary>Add.</summary>
        void Add(IFace f);
    }
}
