namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a UiObjectPropertySimpleList.
    /// </summary>
    public interface IUiObjectPropertySimpleList
    {
    }
}
