namespace QuariNex.Components.CPI
{
    /// <summary>
    /// NoteType values.
    /// </summary>
    public enum NoteType
    {
    }
}
