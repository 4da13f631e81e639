namespace QuariNex.Components.CPI.Core
{
    /// <summary>
    /// Base of every persistent model object of a .cpixml model.
    /// </summary>
    public abstract class CpiPersistence
    {
    }
}
