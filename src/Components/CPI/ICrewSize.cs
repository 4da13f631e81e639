namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CrewSize.
    /// </summary>
    public interface ICrewSize
    {
    }
}
