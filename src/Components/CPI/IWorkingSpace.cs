namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a WorkingSpace.
    /// </summary>
    public interface IWorkingSpace
    {
        /// <summary>WorkingSpaceObjectID.</summary>
        string WorkingSpaceObjectID { get; }
    }
}
