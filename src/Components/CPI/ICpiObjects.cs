namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiObjects.
    /// </summary>
    public interface ICpiObjects
    {
        /// <summary>ActivitySection.</summary>
        ICpiActivitySection ActivitySection { get; }
        /// <summary>BsSection.</summary>
        ICpiBsSection BsSection { get; }
        /// <summary>FitSection.</summary>
        ICpiFitSection FitSection { get; }
        /// <summary>TopologySection.</summary>
        ICpiTopologySection TopologySection { get; }
        /// <summary>WbsSection.</summary>
        ICpiWbsSection WbsSection { get; }
        /// <summary>ClashSection.</summary>
        ICpiClashSection ClashSection { get; }
        /// <summary>Context.</summary>
        ICpiContext Context { get; }
        /// <summary>ObjectSection.</summary>
        ICpiObjectSection ObjectSection { get; }
        /// <summary>WorkingSpaceSection.</summary>
        ICpiWorkingSpaceSection WorkingSpaceSection { get; }
    }
}
