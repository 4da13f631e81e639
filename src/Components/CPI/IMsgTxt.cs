namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a MsgTxt.
    /// </summary>
    public interface IMsgTxt
    {
    }
}
