using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiMaterialSection.
    /// </summary>
    public interface ICpiMaterialSection
    {
        /// <summary>AddMaterial.</summary>
        void AddMaterial(IMaterial m);
        /// <summary>FindMaterial.</summary>
        IMaterial FindMaterial(string name);
        /// <summary>MaterialSet.</summary>
        IDictionary<string, IMaterial> MaterialSet { get; }
    }
}
