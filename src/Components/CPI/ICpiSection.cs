namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiSection.
    /// </summary>
    public interface ICpiSection
    {
        /// <summary>MaterialSection.</summary>
        ICpiMaterialSection MaterialSection { get; }
        /// <summary>PropertySection.</summary>
        ICpiPropertySection PropertySection { get; set; }
        /// <summary>SetSection.</summary>
        ICpiSetSection SetSection { get; }
    }
}
