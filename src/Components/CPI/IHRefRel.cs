namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a HRefRel.
    /// </summary>
    public interface IHRefRel
    {
        /// <summary>ID of the related object.</summary>
        string ObjID { get; }
    }
}
