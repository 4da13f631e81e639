namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Act2Qto.
    /// </summary>
    public interface IAct2Qto
    {
    }
}
