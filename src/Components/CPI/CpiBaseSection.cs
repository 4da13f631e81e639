using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Base of every section of a model part.
    /// </summary>
    public abstract class CpiBaseSection
    {
        /// <summary>True when the section holds no records; a section without own records is empty.</summary>
        public virtual bool IsEmpty()
        {
            return true;
        }

        /// <summary>Validates the section's own records; a section without own records is valid.</summary>
        public virtual bool IsValid(ValidationContext context)
        {
            return true;
        }
    }
}
