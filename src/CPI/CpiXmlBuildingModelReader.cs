/*
 * Builds and updates the building-structure tree of BsItems for a CPI project, using its
 * buildingstructure.cpixml part and its merged geometry model. CreateBuildingModel runs three
 * passes in a fixed order. First it resolves the existing items against the project's objects.
 * Next it appends unplaced objects of containers that already have an item. Last it makes new
 * items for the remaining containers that still hold unplaced geometry, and the result is
 * registered in the project's building model. InsertIntoBuildingModel and RemoveFromBuildingModel
 * later keep the tree in step with single objects. The instance dictionaries record what is
 * already placed, so the generating passes do not put an object into a second set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Localization.Properties;
using QuariNex.Components.Model.BuildingStructure;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using IContainer=QuariNex.Components.CPI.IContainer;
using IContainerBase=QuariNex.Components.CPI.IContainerBase;
using IObject3D=QuariNex.Components.CPI.IObject3D;

namespace QuariNex.Components.Model.CPI
{
    public class CpiXmlBuildingModelReader
    {
        /// <summary>
        /// Root items collected outside Integrate mode: existing top-level items plus one new root
        /// per source root container; they are registered in the building model only after the
        /// passes finish.
        /// </summary>
        private List<BsItem> _bsRootItems=new List<BsItem>();
        /// <summary>
        /// Container ID mapped to the existing item that references it; filled while resolving
        /// items and read by the merge pass to decide which containers already have an item.
        /// </summary>
        private Dictionary<string, IBsItem> _bsContainers=new Dictionary<string, IBsItem>();
        /// <summary>
        /// Containers whose whole subtree is covered by existing items; the creation passes skip
        /// them so no second item is built for the same container.
        /// </summary>
        private Dictionary<string, IContainer> _containersAssignedToBS=new Dictionary<string, IContainer>();
        /// <summary>
        /// The single root used in Integrate mode; BuildBuildingStructure leaves it on the last
        /// top-level item, and AddToBuildingModel creates it when none exists.
        /// </summary>
        private BsItem _theBsRootItem;
        /// <summary>
        /// IDs of geometry objects already referenced by some set; ContainsGeometryObjects and
        /// AppendChildrenAsNewObjectSet consult it, so an object is put into a generated set at
        /// most once.
        /// </summary>
        private Dictionary<string, ICpiObject> _geometryObjectsAssignedToBS=new Dictionary<string, ICpiObject>();
        private List<string> _tagsToRead=new List<string>();
        /// <summary>
        /// When true, an object set that becomes empty through a removal is dropped from its item
        /// and from the set section.
        /// </summary>
        private bool _deleteEmptySets;

        public Project CpiProject { get; set; }

        /// <summary>
        /// This constructor always deletes sets emptied by removals; the other one lets the caller
        /// choose.
        /// </summary>
        public CpiXmlBuildingModelReader(Project cpiProject)
        {
            CpiProject=cpiProject;
            _tagsToRead.Add("material");
            _tagsToRead.Add("rootContainer");
            _tagsToRead.Add("bsSection");
            _deleteEmptySets=true;
        }
        public CpiXmlBuildingModelReader(Project cpiProject, bool delEmptySets)
        {
            CpiProject=cpiProject;
            _tagsToRead.Add("material");
            _tagsToRead.Add("rootContainer");
            _tagsToRead.Add("bsSection");
            _deleteEmptySets=delEmptySets;
        }

        /// <summary>
        /// Returns null when the project lacks the part and writing the building structure is
        /// disabled; every caller below accepts a null part, except CreateBuildingModel with
        /// updateBsSection set.
        /// </summary>
        private CpiObjects GetBuildingStructure(string cpiPath)
        {
            string path=Path.Combine(cpiPath, "buildingstructure.cpixml");
            // Normalize the path and stop it from pointing up the folder structure using '..'.
            path=Path.GetFullPath(path).ToLower();

            CpiObjects bsStructure=null;
            CpiProject.CoreModelModelPart.TryGetValue(path, out bsStructure);

            // The project does not contain this buildingstructure.cpixml file.
            // Hence a file with this name should be created. No file will be created in
            // this CPI instance. Output CPI instances must later on decide whether this
            // new created file is written to a new output cpixml file or not.
            if(bsStructure == null && CpiProject.WritingBuildingStructureEnabled)
            {
                bsStructure=CreateBsModelPart(cpiPath);
            }
            return bsStructure;
        }

        /// <summary>
        /// Creates an empty building-structure part and registers it in the project under its
        /// lower-cased file name before it holds any content.
        /// </summary>
        private CpiObjects CreateBsModelPart(string path)
        {
            CpiObjects bsStructure=new CpiObjects();
            bsStructure.Context.CpiFileNameAndPath="buildingstructure.cpixml";
            bsStructure.Context.SourceFormat="cpi";
            // The model should be put in the project to be able to use
            // references like cpixml#[object ID] in this new model part.
            CpiProject.AddCpiObjects(bsStructure.Context.CpiFileNameAndPath.ToLower(), bsStructure);
            return bsStructure;
        }

        /// <summary>
        /// A null part does nothing. In Integrate mode a single unnamed top-level item gets the
        /// localized default name, and the loop leaves _theBsRootItem on the last item. In the
        /// other modes every top-level item is added to _bsRootItems. Each item's references are
        /// resolved first, so the maps that later passes read are complete.
        /// </summary>
        private void BuildBuildingStructure(CpiObjects bsStructure)
        {
            if(bsStructure == null)
            {
                return;
            }
            if(bsStructure.BsSection.BsItems.Count() > 0)
            {
                if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
                {
                    if(bsStructure.BsSection.BsItemsCount == 1)
                    {
                        IBsItem bsRootItem=bsStructure.BsSection.BsItems.First();
                        if(string.IsNullOrEmpty(bsRootItem.Name))
                        {
                            bsRootItem.Name=Resources.Components_TXT_BuildingStructure;
                        }
                    }
                }
                foreach(IBsItem item in bsStructure.BsSection.BsItems)
                {
                    BsItem bsItem=item as BsItem;
                    AssignObjectsToBs(bsItem);
                    if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
                    {
                        _theBsRootItem=bsItem;
                    }
                    else
                    {
                        _bsRootItems.Add(bsItem);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves, recursively, an item's container reference and the element IDs of its object
        /// sets against CoreModelCpiObject. A container ID that does not resolve, or that resolves
        /// to a non-container, is cleared. Resolved containers go into _bsContainers and resolved
        /// objects into _geometryObjectsAssignedToBS. Both use Dictionary.Add, so the same
        /// container or object ID must not appear in two items or sets, or an ArgumentException is
        /// thrown.
        /// </summary>
        private void AssignObjectsToBs(BsItem item)
        {
            CpiObject co;
            Container container;
            if(item.ContainerID != null)
            {
                if(CpiProject.CoreModelCpiObject.TryGetValue(item.ContainerID, out co))
                {
                    container=co as Container;
                    if(container == null)
                    {
                        item.ContainerID=null;
                    }
                    else
                    {
                        item.Container=container;
                        _bsContainers.Add(item.ContainerID, item);
                    }
                }
                else
                {
                    // Reference to container not resolvable.
                    item.ContainerID=null;
                }
            }
            foreach(ISet set in item.BsSets)
            {
                ObjectSet objectSet=set as ObjectSet;
                if(objectSet != null)
                {
                    // Removal is deferred until after the loop because ElementIDs is being
                    // enumerated, and changing it mid-loop would invalidate the enumeration.
                    List<string> elementIDsToRemove=new List<string>();
                    // convert references to real objects (needed if bs set is vanishing)
                    foreach(string objID in objectSet.ElementIDs)
                    {
                        CpiObject o3d;
                        if(CpiProject.CoreModelCpiObject.TryGetValue(objID, out o3d))
                        {
                            _geometryObjectsAssignedToBS.Add(objID, o3d);
                        }
                        else
                        {
                            // Reference to geometry object not resolvable.
                            elementIDsToRemove.Add(objID);
                        }
                    }

                    // Cleanup invalid references to objects which can't be resolved
                    foreach(string objId in elementIDsToRemove)
                    {
                        objectSet.RemoveElementID(objId);
                    }
                }
            }
            // Children are resolved the same way, so the whole subtree is registered before the
            // merge pass runs.
            foreach(IBsItem child in item.Children)
            {
                AssignObjectsToBs(child as BsItem);
            }
        }

        /// <summary>
        /// Returns early when the part is null, when no existing item references a container, or
        /// when there is no merged model; in that case only CreateBsItemsFromGeometryModel adds
        /// items. Otherwise every top-level container whose whole subtree has items is recorded, so
        /// later passes skip it.
        /// </summary>
        private void MergeModelIntoBuildingStructure(CpiObjects bsStructure)
        {
            if(bsStructure == null || _bsContainers.Count == 0 || CpiProject.MergedModel == null)
            {
                return;
            }
            ICpiSetSection setSection=bsStructure.BsSection.SetSection;

            foreach(RootContainer rc in CpiProject.MergedModel.ObjectSection.RootContainers)
            {
                foreach(Container c in rc.Containers)
                {
                    bool assigned=MergeNewObjectsIntoBuildingStructure(c, setSection);
                    if(assigned && !_containersAssignedToBS.ContainsKey(c.ID))
                    {
                        _containersAssignedToBS.Add(c.ID, c);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if this container and every descendant has an existing item. A
        /// container that has an item gets its still unplaced direct objects appended to that item
        /// as a new set. Example: A has an item, its child B has one and its child C does not; B is
        /// recorded as assigned and A returns false, so the creation pass still visits A and builds
        /// an item for C.
        /// </summary>
        private bool MergeNewObjectsIntoBuildingStructure(IContainer c, ICpiSetSection setSection)
        {
            Container container=c as Container;
            // Starts as "this container has an item"; any child that is not fully covered turns it
            // false.
            bool allContainersAssigned=_bsContainers.ContainsKey(container.ID);

            // append geometry objects which are not assigned to bs structure to existing container
            if(allContainersAssigned)
            {
                IBsItem cBs;
                if(_bsContainers.TryGetValue(container.ID, out cBs))
                {
                    AppendChildrenAsNewObjectSet(container, cBs, setSection);
                }
            }
            // Every child is visited even after one fails, so each covered subcontainer is still
            // recorded and receives its unplaced objects.
            foreach(Container subContainer in container.Containers)
            {
                bool subAssigned=MergeNewObjectsIntoBuildingStructure(subContainer, setSection);
                // if subcontainer is assigned so is the parent container 
                if(subAssigned)
                {
                    if(!_containersAssignedToBS.ContainsKey(subContainer.ID))
                    {
                        _containersAssignedToBS.Add(subContainer.ID, subContainer);
                    }
                }
                else
                {
                    allContainersAssigned=false;
                }
            }
            return allContainersAssigned;
        }

        /// <summary>
        /// Collects the container's direct 3D and generic objects that are not in any set yet into
        /// one new "geometryObject" set, marking each one as placed. An object is added only when
        /// its ID resolves in CoreModelCpiObject to the matching type, but it is marked as placed
        /// either way. The set is attached to the item, and to the set section when one exists,
        /// only if it ended up non-empty.
        /// </summary>
        private void AppendChildrenAsNewObjectSet(IContainer c, IBsItem bsItem, ICpiSetSection setSection)
        {
            if(c.Objects3DCount == 0 && c.GenericObjectsCount == 0)
            {
                // Container is emtpy!
                return;
            }

            // Each generated set gets a fresh ID and an empty name.
            ObjectSet objSet=new ObjectSet(QuariNex.Components.Util.Common.CreateID(), string.Empty);
            objSet.ContentType="geometryObject";
            foreach(Object3D o3d in c.Objects3D)
            {
                if(!_geometryObjectsAssignedToBS.ContainsKey(o3d.ID))
                {
                    _geometryObjectsAssignedToBS.Add(o3d.ID, o3d);

                    CpiObject obj;
                    if(CpiProject.CoreModelCpiObject.TryGetValue(o3d.ID, out obj) && obj is Object3D)
                    {
                        objSet.AddElement(obj);
                    }
                }
            }
            foreach(IGenericObject go in c.GenericObjects)
            {
                if(!_geometryObjectsAssignedToBS.ContainsKey(go.ID))
                {
                    _geometryObjectsAssignedToBS.Add(go.ID, go);

                    CpiObject obj;
                    if(CpiProject.CoreModelCpiObject.TryGetValue(go.ID, out obj) && obj is GenericObject)
                    {
                        objSet.AddElement(obj);
                    }
                }
            }

            // An empty set is never attached, so containers whose objects are all placed elsewhere
            // add nothing.
            if(objSet.ElementListCount > 0)
            {
                if(setSection != null)
                {
                    setSection.AddSet(objSet);
                }
                  
                bsItem.AddBsSet(objSet);
            }
        }

        /// <summary>
        /// Adds one object to the item's first set whose content type is "object3D" or
        /// "geometryObject". If no such set exists, a new "geometryObject" set is created. An
        /// object already in the set is not added again, so repeated insertion changes nothing. The
        /// item's object cache is invalidated so its counts are recomputed. The method always
        /// returns true.
        /// </summary>
        private bool AddObjectToBsItem(BsItem bsItem, CpiObject o3d, ICpiSetSection setSection)
        {
            ObjectSet objSet=null;
            // The first set holding geometry is reused, so a new object joins existing geometry
            // rather than creating a second set. Sets of another type are passed over.
            foreach(ISet bsSet in bsItem.BsSets)
            {
                ObjectSet set=bsSet as ObjectSet;
                if(set != null)
                {
                    if(set.ContentType == "object3D" ||
                        set.ContentType == "geometryObject")
                    {
                        objSet=set;
                        break;
                    }
                }
            }
            if(objSet == null)
            {
                objSet=new ObjectSet(QuariNex.Components.Util.Common.CreateID(), string.Empty);
                objSet.ContentType="geometryObject";
                if(setSection != null)
                {
                    setSection.AddSet(objSet);
                }
                bsItem.AddBsSet(objSet);
            }
            if(objSet.FindElement(o3d.ID) == null)
            {
                objSet.AddElement(o3d);
                bsItem.InvalidateObjectList();
            }
            return true;
        }

        /// <summary>
        /// Without a building-structure part there is no section, so new sets and items are
        /// attached to items only and not registered in any section.
        /// </summary>
        private void CreateBsItemsFromGeometryModel(CpiObjects bsStructure)
        {
            ICpiBsSection bsSection=null;
            if(bsStructure != null)
            {
                bsSection=bsStructure.BsSection;
            }
            AddToBuildingModel(CpiProject.MergedModel as CpiObjects, bsSection);
        }

        /// <summary>
        /// True when the container or any descendant holds a 3D or generic object that is not yet
        /// in _geometryObjectsAssignedToBS. Example: a container whose objects are all placed, with
        /// one empty child, gives false, so no item is built for it.
        /// </summary>
        private bool ContainsGeometryObjects(IContainer c)
        {
            foreach(IObject3D o3d in c.Objects3D)
            {
                if(!_geometryObjectsAssignedToBS.ContainsKey(o3d.ID))
                {
                    return true;
                }
            }
            foreach(IGenericObject go in c.GenericObjects)
            {
                if(!_geometryObjectsAssignedToBS.ContainsKey(go.ID))
                {
                    return true;
                }
            }
            foreach(IContainer subC in c.Containers)
            {
                if(ContainsGeometryObjects(subC))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills bsItem from container c. The item is linked to the project's container when c's ID
        /// resolves to one, and c's unplaced direct objects are appended as a set. Then, for each
        /// child that is not fully covered and still holds unplaced geometry, a named child item is
        /// built recursively. Branches with nothing left to place get no item.
        /// </summary>
        private void CreateBsItemFromContainer(IBsItem bsItem, IContainer c, ICpiSetSection setSection)
        {
            CpiObject co;
            Container container;
            if(CpiProject.CoreModelCpiObject.TryGetValue(c.ID, out co))
            {
                container=co as Container;
                if(container != null)
                {
                    bsItem.Container=container;
                }
                else
                {
                    // ContainerID weist auf etwas hin das kein Container ist???
                    bsItem.ContainerID=null;
                    bsItem.Container=null;
                }
            }
            AppendChildrenAsNewObjectSet(c, bsItem, setSection);
            foreach(Container child in c.Containers)
            {
                if(!_containersAssignedToBS.ContainsKey(child.ID) && ContainsGeometryObjects(child))
                {
                    BsItem bsChildItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), child.Name);
                    CreateBsItemFromContainer(bsChildItem, child, setSection);
                    bsItem.AddChild(bsChildItem);
                }
            }
        }

        /// <summary>
        /// Builds new items for each top-level container that is not fully covered and still holds
        /// unplaced geometry. In Integrate mode they hang under _theBsRootItem, which is created if
        /// missing and added to the section once. In the other modes each root container gets a
        /// root named by GetRootItemName. That root is registered in _bsRootItems and in the
        /// section only when its first child is added, so root containers with nothing new produce
        /// no root. Returns true if anything was added.
        /// </summary>
        private bool AddToBuildingModel(CpiObjects modelPart, ICpiBsSection bsSection)
        {
            if(modelPart == null)
            {
                return false;
            }
            bool added=false;
            ICpiSetSection setSection=null;
            if(bsSection != null)
            {
                setSection=bsSection.SetSection;
            }
            if(modelPart.ObjectSection.RootContainersCount > 0)
            {
                BsItem bsItem=null;
                if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
                {
                    // In Integrate mode this non-null placeholder stops the loop from creating
                    // named per-root items; children go under _theBsRootItem instead.
                    bsItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), string.Empty);
                }
                foreach(RootContainer rc in modelPart.ObjectSection.RootContainers)
                {
                    BsItem rootBsItem=bsItem;
                    // Tracks whether this root container's item is already registered, so it is
                    // added to _bsRootItems and the section only once.
                    bool rootAdded=added;

                    if(rootBsItem == null)
                    {
                        string name=GetRootItemName(rc);
                        rootBsItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), name);
                        rootAdded=false;
                    }

                    foreach(Container c in rc.Containers)
                    {
                        if(!_containersAssignedToBS.ContainsKey(c.ID) && ContainsGeometryObjects(c))
                        {
                            BsItem bsChildItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), c.Name);
                            CreateBsItemFromContainer(bsChildItem, c, setSection);
                            if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
                            {
                                if(_theBsRootItem == null)
                                {
                                    _theBsRootItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), string.Empty);
                                }
                                _theBsRootItem.AddChild(bsChildItem);
                                added=true;
                                if(bsSection != null && !bsSection.BsItems.Contains(_theBsRootItem))
                                {
                                    bsSection.AddBsItem(_theBsRootItem);
                                }
                            }
                            else
                            {
                                rootBsItem.AddChild(bsChildItem);
                                if(!rootAdded)
                                {
                                    added=true;
                                    rootAdded=true;
                                    _bsRootItems.Add(rootBsItem);
                                    if(bsSection != null)
                                    {
                                        bsSection.AddBsItem(rootBsItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return added;
        }

        /// <summary>
        /// Tries to place obj under the items already in the building model, stopping at the first
        /// success. Roots are tried when the part is the merged model, or when a root's name equals
        /// the name derived from the part's file name, or when that name is empty (always the case
        /// in Integrate mode).
        /// </summary>
        private bool InsertIntoBuildingModel(CpiObjects modelPart, ICpiObject obj, ICpiSetSection setSection)
        {
            string name=GetRootItemNameFromFileName(modelPart.Context.CpiFileName);

            foreach(BsItem bsItem in CpiProject.CoreModelBuildingModel.Values)
            {
                if(modelPart == CpiProject.MergedModel
                    || bsItem.Name == name
                    || string.IsNullOrEmpty(name))
                {
                    if(InsertIntoBuildingModel(obj, bsItem, setSection))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches depth first for the item whose ContainerID equals the parent ID of obj. An
        /// Object3D is added to that item's geometry set. A Container gets a new child item unless
        /// it is already a child or holds no unplaced geometry. Finding the parent item returns
        /// true even when nothing is added, so the caller does not append a new branch. Other
        /// object types always return false.
        /// </summary>
        private bool InsertIntoBuildingModel(ICpiObject obj, BsItem bsItem, ICpiSetSection setSection)
        {
            Object3D o3d=obj as Object3D;
            Container container=obj as Container;
            if(o3d != null)
            {
                if(bsItem.ContainerID == o3d.Parent.ID)
                {
                    AddObjectToBsItem(bsItem, obj as CpiObject, setSection);
                    return true;
                }
                else
                {
                    foreach(BsItem child in bsItem.Children)
                    {
                        if(InsertIntoBuildingModel(obj, child, setSection))
                        {
                            return true;
                        }
                    }
                }
            }
            else if(container != null)
            {
                if(bsItem.ContainerID == container.Parent.ID)
                {
                    if(!bsItem.HasChild(container.ID) && ContainsGeometryObjects(container))
                    {
                        BsItem bsChildItem=new BsItem(QuariNex.Components.Util.Common.CreateID(), container.Name);
                        CreateBsItemFromContainer(bsChildItem, container, setSection);
                        bsItem.AddChild(bsChildItem);
                    }
                    return true;
                }
                else
                {
                    foreach(BsItem child in bsItem.Children)
                    {
                        if(InsertIntoBuildingModel(obj, child, setSection))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the creation pass and, if it added anything, registers the new items in the
        /// building model. IDs already present are skipped, because _theBsRootItem and _bsRootItems
        /// keep items from earlier calls.
        /// </summary>
        private bool AppendToBuildingModel(CpiObjects modelPart, ICpiBsSection bsSection)
        {
            if(AddToBuildingModel(modelPart, bsSection))
            {
                if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
                {
                    if(_theBsRootItem != null)
                    {
                        foreach(ICpiObject obj in _theBsRootItem.Children)
                        {
                            BsItem item=obj as BsItem;
                            if(item != null && !CpiProject.CoreModelBuildingModel.ContainsKey(item.ID))
                            {
                                CpiProject.CoreModelBuildingModel.Add(item.ID, item);
                            }
                        }
                    }
                }
                else
                {
                    foreach(var item in _bsRootItems)
                    {
                        // Root items from an earlier call may already be registered.
                        if(!CpiProject.CoreModelBuildingModel.ContainsKey(item.ID))
                        {
                            CpiProject.CoreModelBuildingModel.Add(item.ID, item);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same name filter as insertion, but without the merged-model case, and stops
        /// after the first root item from which obj was removed.
        /// </summary>
        private void RemoveFromBuildingModel(CpiObjects modelPart, CpiObject obj, ICpiSetSection setSection)
        {
            string name=GetRootItemNameFromFileName(modelPart.Context.CpiFileName);

            foreach(BsItem bsItem in CpiProject.CoreModelBuildingModel.Values)
            {
                if(bsItem.Name == name || string.IsNullOrEmpty(name))
                {
                    bool removed=RemoveObjectFromBsItem(bsItem, obj, setSection);
                    if(removed)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Searches depth first. The item's own object sets are checked first; a match is removed,
        /// the object cache is invalidated, and an emptied set is dropped when _deleteEmptySets is
        /// true. Then the children are checked: a child linked to the removed container is detached
        /// whole, while a child that held the object and is now empty is detached after the
        /// recursion. Returning true ends the search.
        /// </summary>
        private bool RemoveObjectFromBsItem(BsItem bsItem, ICpiObject obj, ICpiSetSection setSection)
        {
            Container container=obj as Container;
            foreach(ISet set in bsItem.BsSets)
            {
                ObjectSet objectSet=set as ObjectSet;
                if(objectSet != null && objectSet.ElementIDs.Contains(obj.ID))
                {
                    objectSet.RemoveElement(obj);

                    // invalidate all el cache's in all bsitems in order to be able to get 
                    // correct counts 
                    bsItem.InvalidateObjectList();
                    if(objectSet.ElementIDs.Count() == 0 && _deleteEmptySets)
                    {
                        bsItem.RemoveBsSet(objectSet);

                        if(setSection != null)
                        {
                            setSection.RemoveSet(objectSet);
                        }
                    }
                    return true;
                }
            }
            foreach(BsItem child in bsItem.Children)
            {
                if(child != null)
                {
                    // The container check comes before the recursion, so removing a container
                    // removes its whole item subtree in one step.
                    if(container != null && child.ContainerID == container.ID)
                    {
                        bsItem.RemoveChild(child);
                        bsItem.InvalidateObjectList();
                        return true;
                    }
                    else if(RemoveObjectFromBsItem(child, obj, setSection))
                    {
                        if(child.IsEmpty())
                        {
                            bsItem.RemoveChild(child);
                            bsItem.InvalidateObjectList();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A tag already in the list is ignored, so each tag is held once.
        /// </summary>
        public void AddTagToRead(string tag)
        {
            if(!_tagsToRead.Contains(tag))
            {
                _tagsToRead.Add(tag);
            }
        }

        /// <summary>
        /// Resolves or creates the building-structure part, then runs the full build on it.
        /// </summary>
        public CpiObjects CreateBuildingModel(string cpiPath, bool updateBsSection)
        {
            CpiObjects bsStructureModelPart=GetBuildingStructure(cpiPath);
            return CreateBuildingModel(bsStructureModelPart, updateBsSection);
        }

        /// <summary>
        /// The order of the passes matters. BuildBuildingStructure fills the maps of placed
        /// containers and objects, and the merge and creation passes read them; without it, new
        /// items would duplicate covered containers. Registration uses Dictionary.Add, so no item
        /// ID may already be in the building model. In Integrate mode only the root's children are
        /// registered, not the root itself. With updateBsSection the section is rebuilt from the
        /// computed roots, which needs a non-null part.
        /// </summary>
        public CpiObjects CreateBuildingModel(CpiObjects buildingStructure, bool updateBsSection)
        {
            BuildBuildingStructure(buildingStructure);
            MergeModelIntoBuildingStructure(buildingStructure);
            CreateBsItemsFromGeometryModel(buildingStructure);

            if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
            {
                if(_theBsRootItem != null)
                {
                    foreach(ICpiObject obj in _theBsRootItem.Children)
                    {
                        BsItem item=obj as BsItem;
                        if(item != null)
                        {
                            CpiProject.CoreModelBuildingModel.Add(item.ID, item);
                        }
                    }
                }

                if(updateBsSection)
                {
                    // Clearing first leaves the section holding exactly the computed root, with no
                    // earlier items beside it.
                    buildingStructure.BsSection.Clear();
                    buildingStructure.BsSection.AddBsItem(_theBsRootItem);
                }
            }
            else
            {
                foreach(var item in _bsRootItems)
                {
                    CpiProject.CoreModelBuildingModel.Add(item.ID, item);
                }

                if(updateBsSection)
                {
                    buildingStructure.BsSection.Clear();
                    foreach(BsItem bsRootItem in _bsRootItems)
                    {
                        buildingStructure.BsSection.AddBsItem(bsRootItem);
                    }
                }
            }

            return buildingStructure;
        }

        /// <summary>
        /// In Integrate mode this returns an empty name, because there is a single unnamed root.
        /// Otherwise it finds the part that owns the root container by ID; if no part owns it, the
        /// root container's name is used. Example: a part named "modelextensions.cpixml" becomes
        /// "modelextensions" and then the localized model-extensions text; any other part file
        /// gives rc.Name.
        /// </summary>
        private string GetRootItemName(IRootContainer rc)
        {
            if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
            {
                return string.Empty;
            }
            // LOK-2145: This functionality does not work for all partially open models,
            //           because the XML files of the Bounding Element of the actual model part is not processed yet.
            //           This is a reference to the ifc header of some cpix ifc model parts.
            string fileName=string.Empty;
            foreach(CpiObjects co in CpiProject.CoreModelModelPart.Values)
            {
                foreach(RootContainer testRC in co.ObjectSection.RootContainers)
                {
                    if(rc.ID == testRC.ID)
                    {
                        fileName=co.Context.CpiFileName;
                        break;
                    }
                }
                if(!string.IsNullOrEmpty(fileName))
                {
                    break;
                }
            }
            if(string.IsNullOrEmpty(fileName))
            {
                // Create valid BSItem without file information
                return rc.Name;
            }

            string removeEnd=".cpixml";
            string name=fileName.ToLower();
            // The suffix counts as present only when ".cpixml" sits at the very end of the
            // lower-cased name.
            if(name.IndexOf(removeEnd) == name.Length-removeEnd.Length)
            {
                name=fileName.Substring(0, name.Length-removeEnd.Length);
            }
            if(name == "modelextensions")
            {
                name=Resources.Components_TXT_ModelExtensions;
            }
            else
            {
                name=rc.Name;
            }

            return name;
        }

        /// <summary>
        /// Empty in Integrate mode, which disables the name filter in the insert and remove
        /// searches. Example: "modelextensions.cpixml" gives the localized model-extensions text,
        /// while "Walls.cpixml" is returned unchanged as "Walls.cpixml".
        /// </summary>
        private string GetRootItemNameFromFileName(string cpiFileName)
        {
            if(CpiProject.BuildingStructureUpdateMode == Project.EBuildingStructureUpdateMode.Integrate)
            {
                return string.Empty;
            }
            string removeEnd=".cpixml";
            string name=cpiFileName.ToLower();
            if(name.IndexOf(removeEnd) == name.Length-removeEnd.Length)
            {
                name=cpiFileName.Substring(0, name.Length-removeEnd.Length);
            }
            if(name == "modelextensions")
            {
                name=Resources.Components_TXT_ModelExtensions;
            }
            else
            {
                name=cpiFileName;
            }

            return name;
        }

        /// <summary>
        /// Public entry point for one new object; it returns false when there is no project. The
        /// building-structure part is found by its key ending in the file name, and one is created
        /// next to the object's part when none exists and writing is enabled.
        /// </summary>
        public bool InsertIntoBuildingModel(CpiObjects modelPart, ICpiObject obj)
        {
            if(CpiProject == null)
            {
                return false;
            }
            CpiObjects bsStructureModelPart=null;
            foreach(var fileContextObjects in CpiProject.CoreModelModelPart)
            {
                if(fileContextObjects.Key.EndsWith("buildingstructure.cpixml".ToLower()))
                {
                    bsStructureModelPart=fileContextObjects.Value;
                    break;
                }
            }
            ICpiSetSection setSection=null;
            ICpiBsSection bsSection=null;
            // The sections of the building-structure part, an existing or a new one, take the
            // new sets and root items, so that they are written with it.
            if(bsStructureModelPart == null && CpiProject.WritingBuildingStructureEnabled)
            {
                // try to get path to buildingstructure.cpixml
                string directoryName=Path.GetDirectoryName(modelPart.Context.CpiFileNameAndPath);
                bsStructureModelPart=CreateBsModelPart(directoryName);
            }
            if(bsStructureModelPart != null)
            {
                setSection=bsStructureModelPart.BsSection.SetSection;
                bsSection=bsStructureModelPart.BsSection;
            }
            // Placement into an existing item is tried first. Only when no item owns the parent is
            // a new top-level branch appended, after the items already in the structure are taken
            // in, so that only what they do not hold is appended.
            bool added=InsertIntoBuildingModel(modelPart, obj, setSection);
            if(!added)
            {
                BuildBuildingStructure(bsStructureModelPart);
                added=AppendToBuildingModel(modelPart, bsSection);
            }
            return added;
        }

        /// <summary>
        /// Removal counterpart of insertion; it never creates a building-structure part. Without
        /// one, removed sets are dropped from items only, not from any set section.
        /// </summary>
        public void RemoveFromBuildingModel(CpiObjects modelPart, CpiObject obj)
        {
            if(CpiProject == null)
            {
                return;
            }
            CpiObjects bsStructureModelPart=null;
            foreach(var fileContextObjects in CpiProject.CoreModelModelPart)
            {
                if(fileContextObjects.Key.EndsWith("buildingstructure.cpixml".ToLower()))
                {
                    bsStructureModelPart=fileContextObjects.Value;
                    break;
                }
            }
            ICpiSetSection setSection=null;
            if(bsStructureModelPart != null)
            {
                setSection=bsStructureModelPart.BsSection.SetSection;
            }
            RemoveFromBuildingModel(modelPart, obj, setSection);
        }
    }
}
