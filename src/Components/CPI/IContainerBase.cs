namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ContainerBase.
    /// </summary>
    public interface IContainerBase : ICpiObject
    {
        /// <summary>Parent.</summary>
        IContainerBase Parent { get; set; }
        /// <summary>RemoveContainer.</summary>
        void RemoveContainer(IContainer c);
    }
}
