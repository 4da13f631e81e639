namespace QuariNex.Components.CPI
{
    /// <summary>
    /// In-memory model part: its context and all sections, created empty.
    /// </summary>
    public class CpiObjects : ICpiObjects
    {
        /// <summary>Creates a model part with a new context and empty sections.</summary>
        public CpiObjects()
        {
            Context = new CpiContext();
            ObjectSection = new CpiObjectSection();
            ClashSection = new CpiClashSection();
            ActivitySection = new CpiActivitySection();
            FitSection = new CpiFitSection();
            WbsSection = new CpiWbsSection();
            BsSection = new CpiBsSection();
            TopologySection = new CpiTopologySection();
            WorkingSpaceSection = new CpiWorkingSpaceSection();
        }

        /// <summary>File-level metadata.</summary>
        public ICpiContext Context { get; private set; }

        /// <summary>Objects, materials, properties, sets, units, views and messages.</summary>
        public ICpiObjectSection ObjectSection { get; private set; }

        /// <summary>Clash reports.</summary>
        public ICpiClashSection ClashSection { get; private set; }

        /// <summary>Schedules, activities and currencies.</summary>
        public ICpiActivitySection ActivitySection { get; private set; }

        /// <summary>Performance factors.</summary>
        public ICpiFitSection FitSection { get; private set; }

        /// <summary>WBS and QTO records.</summary>
        public ICpiWbsSection WbsSection { get; private set; }

        /// <summary>Building structure.</summary>
        public ICpiBsSection BsSection { get; private set; }

        /// <summary>Contacts, intersections and height references.</summary>
        public ICpiTopologySection TopologySection { get; private set; }

        /// <summary>Working spaces.</summary>
        public ICpiWorkingSpaceSection WorkingSpaceSection { get; private set; }
    }
}
