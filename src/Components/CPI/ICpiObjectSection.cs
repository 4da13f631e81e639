using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiObjectSection.
    /// </summary>
    public interface ICpiObjectSection : ICpiSection
    {
        /// <summary>AddRootContainer.</summary>
        void AddRootContainer(IRootContainer rc);
        /// <summary>CountContainers.</summary>
        int CountContainers();
        /// <summary>GetGeometryObjects.</summary>
        IEnumerable<IGeometryObject> GetGeometryObjects();
        /// <summary>RootContainers.</summary>
        IEnumerable<IRootContainer> RootContainers { get; }
        /// <summary>RootContainersCount.</summary>
        int RootContainersCount { get; }
        /// <summary>Unit.</summary>
        string Unit { get; set; }
        /// <summary>Units of the model part.</summary>
        ICpiUnitSection UnitSection { get; }
        /// <summary>Adds a top-level view container.</summary>
        void AddViewContainer(IViewContainer viewContainer);
        /// <summary>Top-level view containers.</summary>
        IEnumerable<IViewContainer> ViewContainers { get; }
        /// <summary>Adds a visualisation type.</summary>
        void AddVisualisationType(IVisualisationType visualisationType);
        /// <summary>Visualisation types.</summary>
        IEnumerable<IVisualisationType> VisualisationTypes { get; }
        /// <summary>Visualisation options, or null.</summary>
        IVisualisationOptions VisualisationOptions { get; set; }
        /// <summary>Adds a message group.</summary>
        void AddMsgGrp(IMsgGrp msgGrp);
        /// <summary>Message groups.</summary>
        IEnumerable<IMsgGrp> MsgGrps { get; }
        /// <summary>Message level definition, or null.</summary>
        ILevelDef LevelDef { get; set; }
    }
}
