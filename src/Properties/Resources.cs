namespace QuariNex.Components.Model.Properties
{
    /// <summary>
    /// The model library's own texts (English).
    /// </summary>
    public static class Resources
    {
        /// <summary>A polygon could not be triangulated.</summary>
        public static string Components_TXT_TessellationError => "The polygon could not be tessellated.";
    }
}
