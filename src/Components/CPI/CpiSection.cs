using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Section with its own material, property and set sections.
    /// </summary>
    public class CpiSection : CpiBaseSection, ICpiSection
    {
        private readonly CpiMaterialSection _materialSection = new CpiMaterialSection();
        private readonly CpiSetSection _setSection = new CpiSetSection();

        /// <summary>Creates a section with empty material, property and set sections.</summary>
        public CpiSection()
        {
            PropertySection = new CpiPropertySection();
        }

        /// <summary>Materials of this section.</summary>
        public ICpiMaterialSection MaterialSection
        {
            get { return _materialSection; }
        }

        /// <summary>Properties of this section; may be replaced (e.g. by a merged property section).</summary>
        public ICpiPropertySection PropertySection { get; set; }

        /// <summary>Sets of this section.</summary>
        public ICpiSetSection SetSection
        {
            get { return _setSection; }
        }

        /// <summary>True when materials, properties and sets are all empty.</summary>
        public override bool IsEmpty()
        {
            CpiBaseSection props = PropertySection as CpiBaseSection;
            return _materialSection.IsEmpty() && _setSection.IsEmpty() && (props == null || props.IsEmpty());
        }

        /// <summary>Validates materials, properties and sets, reporting every failure.</summary>
        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            ok &= _materialSection.IsValid(context);
            ok &= _setSection.IsValid(context);
            CpiBaseSection props = PropertySection as CpiBaseSection;
            if (props != null)
            {
                ok &= props.IsValid(context);
            }
            return ok;
        }

        /// <summary>True when every list is empty.</summary>
        protected static bool AllEmpty(params System.Collections.ICollection[] lists)
        {
            foreach (System.Collections.ICollection list in lists)
            {
                if (list.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
