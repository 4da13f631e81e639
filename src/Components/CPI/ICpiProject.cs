namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiProject.
    /// </summary>
    public interface ICpiProject
    {
    }
}
