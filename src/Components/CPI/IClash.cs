namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Clash.
    /// </summary>
    public interface IClash : ICpiObject
    {
        /// <summary>IDLeft.</summary>
        string IDLeft { get; }
        /// <summary>IDRight.</summary>
        string IDRight { get; }
    }
}
