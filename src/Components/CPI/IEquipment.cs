namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Equipment.
    /// </summary>
    public interface IEquipment
    {
    }
}
