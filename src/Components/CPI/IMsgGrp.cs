namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a MsgGrp.
    /// </summary>
    public interface IMsgGrp
    {
    }
}
