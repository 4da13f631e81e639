namespace QuariNex.Components.CPI
{
    /// <summary>
    /// ErrorType values.
    /// </summary>
    public enum ErrorType
    {
        ErrNameNull,
        ErrNameTooLong,
        ErrOutOfRange
    }
}
