using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// Merges model parts into the project's merged model and registers their objects, sets and
    /// properties in the project's registries. Merging shares the parts' record instances and keeps
    /// the first record of an ID (parts are merged newest first), so merging a part twice changes
    /// nothing.
    /// </summary>
    public class ModelMerger
    {
        private readonly Project _project;

        /// <summary>Creates the merger of a project.</summary>
        public ModelMerger(Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Merges all model parts of the project, newest first, into its merged model, or into a new
        /// one when it has none, and returns that model.
        /// </summary>
        public MergedModel MergeModelParts()
        {
            MergedModel merged = _project.MergedModel as MergedModel;
            MergeModelParts(_project.GetModelPartsSortedByCreatedDate().Select(kvp => kvp.Value), ref merged);
            return merged;
        }

        /// <summary>Merges the given parts in order; a null merged model is created first.</summary>
        public void MergeModelParts(IEnumerable<ICpiObjects> parts, ref MergedModel merged)
        {
            if (merged == null)
            {
                merged = new MergedModel();
            }
            foreach (ICpiObjects part in parts)
            {
                Merge(part, merged);
            }
        }

        /// <summary>Merges one part into the merged model; a null merged model is created first.</summary>
        public void MergeIntoMergedModel(CpiObjects modelPart, ref MergedModel merged)
        {
            if (merged == null)
            {
                merged = new MergedModel();
            }
            Merge(modelPart, merged);
        }

        /// <summary>
        /// Registers a part's containers and objects in CoreModelCpiObject, its view containers and
        /// views as visualisation objects and its sets in CoreModelCpiSet (first registration of an
        /// ID wins). Without a merged model in use its properties are registered too, so references
        /// by ID can be followed. The reader calls this for every part it reads.
        /// </summary>
        public void RegisterModelPart(ICpiObjects modelPart)
        {
            if (modelPart == null)
            {
                return;
            }
            foreach (IRootContainer rc in modelPart.ObjectSection.RootContainers)
            {
                RegisterObjects(rc.Containers);
            }
            RegisterViews(modelPart.ObjectSection.ViewContainers);
            foreach (ICpiSection section in Sections(modelPart))
            {
                MergeSets(section.SetSection, null, false);
                if (!_project.UseMergedModel)
                {
                    foreach (IProperty prop in section.PropertySection.PropertyList)
                    {
                        _project.RegisterCpiProperty(prop, SectionType(section));
                    }
                }
            }
        }

        /// <summary>
        /// Adds every property to dest, replacing one with the same object ID and name, and registers
        /// it with the project; a null dest registers every property with the project's object
        /// properties.
        /// </summary>
        public void MergePropertySection(ICpiPropertySection section, ICpiPropertySection dest)
        {
            if (section == null)
            {
                return;
            }
            if (dest == null)
            {
                foreach (IProperty prop in section.PropertyList.ToList())
                {
                    _project.RegisterCpiProperty(prop);
                }
                return;
            }
            MergedPropertySection mergedDest = dest as MergedPropertySection;
            Type sectionType = mergedDest != null ? SectionType(mergedDest.ParentSection) : typeof(ICpiObjectSection);
            MergeProperties(section, dest, sectionType, true);
        }

        /// <summary>
        /// Adds every material to dest, replacing one with the same ID; a null dest stands for the
        /// material section of the project's merged object section, where known IDs are kept
        /// (nothing happens without a merged model).
        /// </summary>
        public void MergeMaterialSection(ICpiMaterialSection section, ICpiMaterialSection dest)
        {
            if (dest == null && _project.MergedModel != null)
            {
                MergeMaterials(section, _project.MergedModel.ObjectSection.MaterialSection, false);
            }
            else
            {
                MergeMaterials(section, dest, true);
            }
        }

        /// <summary>
        /// Registers every set with the project (first registration of an ID wins) and adds it to
        /// dest, replacing one with the same ID; dest may be null.
        /// </summary>
        public void MergeSetSection(ICpiSetSection section, ICpiSetSection dest)
        {
            MergeSets(section, dest, true);
        }

        private void Merge(ICpiObjects part, MergedModel merged)
        {
            if (part == null || part == merged)
            {
                return;
            }
            RegisterModelPart(part);

            ICpiObjectSection src = part.ObjectSection;
            ICpiObjectSection dst = merged.ObjectSection;
            if (string.IsNullOrEmpty(dst.Unit))
            {
                dst.Unit = src.Unit;
            }
            foreach (IRootContainer rc in src.RootContainers)
            {
                dst.AddRootContainer(rc);
            }
            foreach (IUnit unit in src.UnitSection.Units)
            {
                if (dst.UnitSection.GetUnit(unit.Name) == null)
                {
                    dst.UnitSection.AddUnit(unit);
                }
            }
            AddMissing(src.ViewContainers, dst.ViewContainers, dst.AddViewContainer);
            AddMissing(src.VisualisationTypes, dst.VisualisationTypes, dst.AddVisualisationType);
            AddMissing(src.MsgGrps, dst.MsgGrps, dst.AddMsgGrp);
            dst.VisualisationOptions = dst.VisualisationOptions ?? src.VisualisationOptions;
            dst.LevelDef = dst.LevelDef ?? src.LevelDef;

            AddMissing(part.ClashSection.ClashReports, merged.ClashSection.ClashReports, merged.ClashSection.AddClashReport);

            ICpiActivitySection act = part.ActivitySection;
            AddMissing(act.Schedules, merged.ActivitySection.Schedules, merged.ActivitySection.AddSchedule);
            AddMissing(act.Activities, merged.ActivitySection.Activities, merged.ActivitySection.AddActivity);
            AddMissing(act.Currencies, merged.ActivitySection.Currencies, merged.ActivitySection.AddCurrency);
            AddMissing(act.Act2Qtos, merged.ActivitySection.Act2Qtos, merged.ActivitySection.AddAct2Qto);
            merged.ActivitySection.BaseCurrency = merged.ActivitySection.BaseCurrency ?? act.BaseCurrency;

            AddMissing(part.FitSection.PerformanceFactorGroups, merged.FitSection.PerformanceFactorGroups, merged.FitSection.AddPerformanceFactorGroup);
            AddMissing(part.FitSection.PerformanceFactors, merged.FitSection.PerformanceFactors, merged.FitSection.AddPerformanceFactor);

            AddMissing(part.WbsSection.WbsList, merged.WbsSection.WbsList, merged.WbsSection.AddWbs);
            AddMissing(part.WbsSection.QtoItems, merged.WbsSection.QtoItems, merged.WbsSection.AddQtoItem);
            AddMissing(part.WbsSection.QtoInstances, merged.WbsSection.QtoInstances, merged.WbsSection.AddQtoInstance);
            AddMissing(part.WbsSection.QtoItemData, merged.WbsSection.QtoItemData, merged.WbsSection.AddQtoItemData);

            AddMissing(part.BsSection.BsItems, merged.BsSection.BsItems, merged.BsSection.AddBsItem);
            AddMissing(part.BsSection.BsTypes, merged.BsSection.BsTypes, merged.BsSection.AddBsType);

            ICpiTopologySection topo = part.TopologySection;
            AddMissing(topo.ContactLists, merged.TopologySection.ContactLists, merged.TopologySection.AddContactList);
            AddMissing(topo.IntersectionLists, merged.TopologySection.IntersectionLists, merged.TopologySection.AddIntersectionList);
            AddMissing(topo.HRefs, merged.TopologySection.HRefs, merged.TopologySection.AddHRef);
            AddMissing(topo.HRefRels, merged.TopologySection.HRefRels, merged.TopologySection.AddHRefRel);

            foreach (IWorkingSpace ws in part.WorkingSpaceSection.WorkingSpaces.ToList())
            {
                if (merged.WorkingSpaceSection.FindWorkingSpaceToObject(ws.WorkingSpaceObjectID) == null)
                {
                    merged.WorkingSpaceSection.AddWorkingSpace(ws);
                }
            }

            ICpiSection[] srcSections = Sections(part);
            ICpiSection[] dstSections = Sections(merged);
            for (int i = 0; i < srcSections.Length; i++)
            {
                MergeMaterials(srcSections[i].MaterialSection, dstSections[i].MaterialSection, false);
                MergeSets(srcSections[i].SetSection, dstSections[i].SetSection, false);
                MergeProperties(srcSections[i].PropertySection, dstSections[i].PropertySection, SectionType(srcSections[i]), false);
            }
        }

        private void MergeProperties(ICpiPropertySection section, ICpiPropertySection dest, Type sectionType, bool replace)
        {
            if (section == null || dest == null || section == dest)
            {
                return;
            }
            foreach (IProperty prop in section.PropertyList.ToList())
            {
                if (replace || dest.FindProperty(prop.ObjID, prop.Name) == null)
                {
                    dest.AddProperty(prop);
                    _project.RegisterCpiProperty(prop, sectionType);
                }
            }
        }

        private static void MergeMaterials(ICpiMaterialSection section, ICpiMaterialSection dest, bool replace)
        {
            if (section == null || dest == null || section == dest)
            {
                return;
            }
            foreach (IMaterial m in section.MaterialSet.Values.ToList())
            {
                if (replace || dest.FindMaterial(m.ID) == null)
                {
                    dest.AddMaterial(m);
                }
            }
        }

        private void MergeSets(ICpiSetSection section, ICpiSetSection dest, bool replace)
        {
            if (section == null)
            {
                return;
            }
            foreach (ISet set in section.SetList.ToList())
            {
                if (set is Set)
                {
                    _project.RegisterCpiSet(set);
                }
                if (dest != null && dest != section && (replace || dest.FindSet(set.ID) == null))
                {
                    dest.AddSet(set);
                }
            }
        }

        private void RegisterObjects(IEnumerable<IContainer> containers)
        {
            foreach (IContainer c in containers)
            {
                _project.RegisterCpiObject(c);
                foreach (IObject3D o in c.Objects3D)
                {
                    _project.RegisterCpiObject(o);
                }
                foreach (IGenericObject o in c.GenericObjects)
                {
                    _project.RegisterCpiObject(o);
                }
                Container cpiContainer = c as Container;
                if (cpiContainer != null)
                {
                    foreach (IObject2D o in cpiContainer.Objects2D)
                    {
                        _project.RegisterCpiObject(o);
                    }
                }
                RegisterObjects(c.Containers);
            }
        }

        private void RegisterViews(IEnumerable<IViewContainer> containers)
        {
            foreach (IViewContainer vc in containers)
            {
                _project.RegisterVisualisationObject(vc as ICpiObject);
                foreach (IView view in vc.Views)
                {
                    _project.RegisterVisualisationObject(view as ICpiObject);
                }
                Visualisation.ViewContainer nested = vc as Visualisation.ViewContainer;
                if (nested != null)
                {
                    RegisterViews(nested.ViewContainers);
                }
            }
        }

        private static void AddMissing<T>(IEnumerable<T> source, IEnumerable<T> dest, Action<T> add)
        {
            HashSet<T> present = new HashSet<T>(dest, ReferenceEqualityComparer.Instance as IEqualityComparer<T>);
            foreach (T item in source.ToList())
            {
                if (item != null && present.Add(item))
                {
                    add(item);
                }
            }
        }

        private static ICpiSection[] Sections(ICpiObjects part)
        {
            return new ICpiSection[] { part.ObjectSection, part.ClashSection, part.ActivitySection, part.FitSection, part.WbsSection, part.BsSection };
        }

        private static Type SectionType(ICpiSection section)
        {
            Type[] kinds = { typeof(ICpiObjectSection), typeof(ICpiClashSection), typeof(ICpiActivitySection), typeof(ICpiFitSection), typeof(ICpiWbsSection), typeof(ICpiBsSection) };
            return kinds.FirstOrDefault(t => t.IsInstanceOfType(section)) ?? typeof(ICpiSection);
        }
    }
}
