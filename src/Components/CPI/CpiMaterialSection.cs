using System.Collections.Generic;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Materials of a section, keyed by material ID in insertion order.
    /// </summary>
    public class CpiMaterialSection : CpiBaseSection, ICpiMaterialSection
    {
        private readonly Dictionary<string, IMaterial> _materials = new Dictionary<string, IMaterial>();

        /// <summary>The materials by ID.</summary>
        public IDictionary<string, IMaterial> MaterialSet
        {
            get { return _materials; }
        }

        /// <summary>Adds a material; one with the same ID is replaced.</summary>
        public void AddMaterial(IMaterial m)
        {
            _materials[m.ID] = m;
        }

        /// <summary>The material with this ID, or null.</summary>
        public IMaterial FindMaterial(string name)
        {
            IMaterial m = null;
            if (name != null)
            {
                _materials.TryGetValue(name, out m);
            }
            return m;
        }

        /// <summary>True when no material is held.</summary>
        public override bool IsEmpty()
        {
            return _materials.Count == 0;
        }

        /// <summary>Validates every material.</summary>
        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            foreach (IMaterial m in _materials.Values)
            {
                ok &= m.IsValid(context);
            }
            return ok;
        }
    }
}
