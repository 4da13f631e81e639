namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EShapeClassification values.
    /// </summary>
    public enum EShapeClassification
    {
        /// <summary>Not in or on the shape.</summary>
        Outside,
        /// <summary>Strictly inside the shape.</summary>
        Inside,
        /// <summary>On the boundary of the shape (within the tolerance).</summary>
        OnBoundary
    }
}
