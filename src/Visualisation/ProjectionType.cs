namespace QuariNex.Components.Model.Visualisation
{
    /// <summary>
    /// Aufzählung von Projektionstypen.
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>
        /// Perspektivische Projektion.
        /// </summary>
        perspective,
        /// <summary>
        /// Orthogonale Projektion.
        /// </summary>
        orthographic,
    }
}
