namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a BsItem.
    /// </summary>
    public interface IBsItem : ICpiObject
    {
        /// <summary>AddBsSet.</summary>
        void AddBsSet(ISet set);
        /// <summary>AddChild.</summary>
        void AddChild(IBsItem child);
        /// <summary>Container.</summary>
        IContainer Container { set; }
        /// <summary>ContainerID.</summary>
        string ContainerID { get; set; }
    }
}
