namespace QuariNex.Components.CPI
{
    /// <summary>
    /// CalculationState values.
    /// </summary>
    public enum CalculationState
    {
        NotCalculated,
        Running
    }
}
