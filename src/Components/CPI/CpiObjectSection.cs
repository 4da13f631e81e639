using System.Collections.Generic;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Object section: root containers with their object tree, units, views and messages.
    /// </summary>
    public class CpiObjectSection : CpiSection, ICpiObjectSection
    {
        private readonly List<IRootContainer> _rootContainers = new List<IRootContainer>();
        private readonly CpiUnitSection _unitSection = new CpiUnitSection();
        private readonly List<IViewContainer> _viewContainers = new List<IViewContainer>();
        private readonly List<IVisualisationType> _visualisationTypes = new List<IVisualisationType>();
        private readonly List<IMsgGrp> _msgGrps = new List<IMsgGrp>();

        /// <summary>Unit name of the section's coordinates.</summary>
        public string Unit { get; set; }

        /// <summary>The root containers in insertion order.</summary>
        public IEnumerable<IRootContainer> RootContainers
        {
            get { return _rootContainers; }
        }

        /// <summary>Number of root containers.</summary>
        public int RootContainersCount
        {
            get { return _rootContainers.Count; }
        }

        /// <summary>Adds a root container (the same instance only once).</summary>
        public void AddRootContainer(IRootContainer rc)
        {
            if (!_rootContainers.Contains(rc))
            {
                _rootContainers.Add(rc);
            }
        }

        /// <summary>Number of containers below all root containers, nested ones included.</summary>
        public int CountContainers()
        {
            int n = 0;
            foreach (IRootContainer rc in _rootContainers)
            {
                n += CountContainers(rc.Containers);
            }
            return n;
        }

        /// <summary>Every 3D and generic object below the root containers, depth first.</summary>
        public IEnumerable<IGeometryObject> GetGeometryObjects()
        {
            List<IGeometryObject> result = new List<IGeometryObject>();
            foreach (IRootContainer rc in _rootContainers)
            {
                CollectGeometryObjects(rc.Containers, result);
            }
            return result;
        }

        /// <summary>Units of the model part.</summary>
        public ICpiUnitSection UnitSection
        {
            get { return _unitSection; }
        }

        /// <summary>Adds a top-level view container.</summary>
        public void AddViewContainer(IViewContainer viewContainer)
        {
            _viewContainers.Add(viewContainer);
        }

        /// <summary>Top-level view containers.</summary>
        public IEnumerable<IViewContainer> ViewContainers
        {
            get { return _viewContainers; }
        }

        /// <summary>Adds a visualisation type.</summary>
        public void AddVisualisationType(IVisualisationType visualisationType)
        {
            _visualisationTypes.Add(visualisationType);
        }

        /// <summary>Visualisation types.</summary>
        public IEnumerable<IVisualisationType> VisualisationTypes
        {
            get { return _visualisationTypes; }
        }

        /// <summary>Visualisation options, or null.</summary>
        public IVisualisationOptions VisualisationOptions { get; set; }

        /// <summary>Adds a message group.</summary>
        public void AddMsgGrp(IMsgGrp msgGrp)
        {
            _msgGrps.Add(msgGrp);
        }

        /// <summary>Message groups.</summary>
        public IEnumerable<IMsgGrp> MsgGrps
        {
            get { return _msgGrps; }
        }

        /// <summary>Message level definition, or null.</summary>
        public ILevelDef LevelDef { get; set; }

        /// <summary>True when no record of any kind is held.</summary>
        public override bool IsEmpty()
        {
            return base.IsEmpty() && _unitSection.IsEmpty() && VisualisationOptions == null && LevelDef == null
                && AllEmpty(_rootContainers, _viewContainers, _visualisationTypes, _msgGrps);
        }

        /// <summary>Validates the shared sections and every root container.</summary>
        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            foreach (IRootContainer rc in _rootContainers)
            {
                ok &= rc.IsValid(context);
            }
            return ok;
        }

        private static int CountContainers(IEnumerable<IContainer> containers)
        {
            int n = 0;
            foreach (IContainer c in containers)
            {
                n += 1 + CountContainers(c.Containers);
            }
            return n;
        }

        private static void CollectGeometryObjects(IEnumerable<IContainer> containers, List<IGeometryObject> result)
        {
            foreach (IContainer c in containers)
            {
                foreach (IObject3D o in c.Objects3D)
                {
                    result.Add(o);
                }
                foreach (IGenericObject o in c.GenericObjects)
                {
                    result.Add(o);
                }
                CollectGeometryObjects(c.Containers, result);
            }
        }
    }
}
