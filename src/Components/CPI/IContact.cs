namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Contact.
    /// </summary>
    public interface IContact : IObjPair
    {
    }
}
