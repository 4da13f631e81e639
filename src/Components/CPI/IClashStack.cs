namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ClashStack.
    /// </summary>
    public interface IClashStack
    {
    }
}
