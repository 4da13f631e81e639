namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a LevelDef.
    /// </summary>
    public interface ILevelDef
    {
    }
}
