namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EReviewState values.
    /// </summary>
    public enum EReviewState
    {
    }
}
