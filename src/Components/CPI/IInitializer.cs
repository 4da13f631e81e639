namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Initializer.
    /// </summary>
    public interface IInitializer
    {
        /// <summary>Id.</summary>
        string Id { get; }
        /// <summary>Name.</summary>
        string Name { get; }
        /// <summary>Unit.</summary>
        string Unit { get; }
    }
}
