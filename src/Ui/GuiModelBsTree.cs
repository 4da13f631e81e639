using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Ui
{
    /// <summary>
    /// Mirrors the building-structure core model as a tree of UiBsItem and links each item to
    /// geometry GUI objects through a second GUI model.
    /// </summary>
    public class GuiModelBsTree : GuiModel<string, Model.BuildingStructure.BsItem, UiBsItem>
    {
        public delegate void GeometryModelHandler(object sender, GuiModelChanges<string, GuiElementObject> changes);
        public event GeometryModelHandler GeometryModelChanged;
        
        private UiBsRoot _theTreeRoot = new UiBsRoot();
        /// <summary>
        /// Holds every tree node, nested children included, keyed by its core BsItem; lookups,
        /// marking and selection all go through this map.
        /// </summary>
        private Dictionary<Model.BuildingStructure.BsItem, UiBsItem> _mapBsItem = new Dictionary<Model.BuildingStructure.BsItem, UiBsItem>();
        /// <summary>
        /// Maps a composite container ID to the one tree item that owns it; Dictionary.Add throws
        /// if two items share a container ID.
        /// </summary>
        private Dictionary<string, UiBsItem> _mapComposite = new Dictionary<string, UiBsItem>();
        
        GuiModel<string, CpiObject, GuiElementObject> _guiModelGeometryObject;
        private ObservableCollection<UiBsRoot> _guiTreeRoot;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="buildingModel">Building data model</param>
        /// <param name="guiModelGeometryObject">The current geometry GUI model</param>
        public GuiModelBsTree(CoreModel<string, Model.BuildingStructure.BsItem> buildingModel, GuiModel<string, CpiObject, GuiElementObject> guiModelGeometryObject)
            :base(buildingModel)
        {
            NotificationsEnabled = true;
            IncludeNegativeObjects = false;
            _guiModelGeometryObject = guiModelGeometryObject;
            foreach (UiBsItem item in GuiObjectList)
            {
                // Dictionary.Add throws if the same BsItem appears twice in the tree.
                _mapBsItem.Add(item.Element, item);

                if (item.Element.Container != null && item.Element.Container.IsComposite)
                {
                    _mapComposite.Add(item.Element.Container.ID, item);
                    // Only composite owners are subscribed, so changes on other items do not reach
                    // OnPropertyChanged.
                    item.PropertyChanged += OnPropertyChanged;
                }

                CreateChildren(item);
            }

            // The root shares the base list instance, so later additions to GuiObjectList show up
            // under the root.
            _theTreeRoot.BsItemList = GuiObjectList;
            _guiTreeRoot = new ObservableCollection<UiBsRoot>();
            _guiTreeRoot.Add(_theTreeRoot);

            // Subscribed last, so geometry notifications never reach the half-built maps.
            _guiModelGeometryObject.GuiModelChanged += OnGeometryModelChanged;
        }

        /// <summary>
        /// Clears all structures in the internal lists. (_map, _guiObjectList, _mapComposite, _mapBsItem)
        /// This method is bound to the Clear method in ObservableCollection.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _mapBsItem.Clear();
            _mapComposite.Clear();
        }

        /// <summary>
        /// Gets and sets the name of the root element in gui tree
        /// </summary>
        public string RootName
        {
            get { return _theTreeRoot.Name; }
            set { _theTreeRoot.Name = value; }
        }

        /// <summary>
        /// Gets and sets the flag that indicates whether negative CpiObjects are included in the BsItems object lists.
        /// </summary>
        public bool IncludeNegativeObjects { get; set; }

        /// <summary>
        /// Gets a collection of root gui objects
        /// </summary>
        public ObservableCollection<UiBsRoot> GuiTreeRoot
        {
            get { return _guiTreeRoot; }
        }

        /// <summary>
        /// Gets the current geometry GUI model
        /// </summary>
        public GuiModel<string, CpiObject, GuiElementObject> GuiModelGeometryObject
        {
            get { return _guiModelGeometryObject; }
        }

        /// <summary>
        /// Searches in the gui model for a specless BsItem
        /// </summary>
        /// <param name="coreElement">The BsItem to search for</param>
        /// <returns>The matching BsItem</returns>
        public override UiBsItem FindGuiElement(Model.BuildingStructure.BsItem coreElement)
        {
            UiBsItem guiElement;
            if (_mapBsItem.TryGetValue(coreElement, out guiElement))
            {
                return guiElement;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches in the gui model for a specless CpiObject
        /// </summary>
        /// <param name="coreElement">The CpiObject to search for</param>
        /// <returns>The matching CpiObject</returns>
        public GuiElementObject FindGuiElement(CpiObject coreElement)
        {
            return _guiModelGeometryObject.FindGuiElement(coreElement);
        }
        
        /// <summary>
        /// Searches in the gui model for a composite that matches given GuiElementObject
        /// </summary>
        /// <param name="uiItem">The composite to search for</param>
        /// <returns>The matching UiBsItem</returns>
        public UiBsItem FindBsItemToComposite(GuiElementObject uiItem)
        {
            if (!uiItem.IsComposite)
            {
                return null;
            }

            UiBsItem guiElement;
            if (_mapComposite.TryGetValue(uiItem.Element.ID, out guiElement))
            {
                return guiElement;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a dictionary of all composites in the gui model.
        /// </summary>
        /// <returns>The composite dictionary</returns>
        public Dictionary<string, UiBsItem> GetCompositeRelations()
        {
            return _mapComposite;
        }

        /// <summary>
        /// Updates tree when receiving changes from the building model and sends the changes further to the upper GUI layer.
        /// </summary>
        /// <param name="sender">The sender of the change statement</param>
        /// <param name="changes">The changes that will be applied.</param>
        public override void OnChange(object sender, CoreModelChanges<string, Model.BuildingStructure.BsItem> changes)
        {
            StartModifications();

            base.OnChange(sender, changes);

            if (changes.Reset)
            {
                // The old items, nested ones included, are detached before they are dropped.
                foreach (UiBsItem item in _mapBsItem.Values)
                {
                    item.PropertyChanged -= OnPropertyChanged;
                }
                _mapBsItem.Clear();
                _mapComposite.Clear();

                foreach (UiBsItem item in GuiObjectList)
                {
                    // Unsubscribing before subscribing again keeps a handler from being attached
                    // twice when an item survives a reset.
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);

                    _mapBsItem.Add(item.Element, item);

                    if (item.Element.Container != null && item.Element.Container.IsComposite)
                    {
                        _mapComposite.Add(item.Element.Container.ID, item);
                        item.PropertyChanged += OnPropertyChanged;
                    }

                    CreateChildren(item);
                }
            }
            else
            {
                foreach (var entry in changes.Added)
                {
                    var bsItem = entry.Value;
                    UiBsItem guiBsItem;
                    // Only items the base already created in _map are registered; anything missing
                    // there is skipped.
                    if (_map.TryGetValue(bsItem, out guiBsItem))
                    {
                        // Cleared first so that at most one handler remains attached.
                        guiBsItem.PropertyChanged -= OnPropertyChanged;

                        _mapBsItem.Add(guiBsItem.Element, guiBsItem);

                        if (guiBsItem.Element.Container != null && guiBsItem.Element.Container.IsComposite)
                        {
                            _mapComposite.Add(guiBsItem.Element.Container.ID, guiBsItem);
                            guiBsItem.PropertyChanged += OnPropertyChanged;
                        }

                        // Children of a nested item are created fresh, so adding an item whose
                        // children are already mapped makes Add throw.
                        CreateChildren(guiBsItem);
                    }
                }

                foreach (var entry in changes.Removed)
                {
                    Model.BuildingStructure.BsItem bsItem = entry.Value;
                    UiBsItem guiBsItem;
                    // The removed item leaves the maps together with its descendants, so adding
                    // it again can map them anew.
                    if (_mapBsItem.TryGetValue(bsItem, out guiBsItem))
                    {
                        _mapBsItem.Remove(bsItem);

                        if (bsItem.Container != null && bsItem.Container.IsComposite)
                        {
                            _mapComposite.Remove(bsItem.Container.ID);
                            guiBsItem.PropertyChanged -= OnPropertyChanged;
                        }

                        RemoveChildren(guiBsItem);
                    }
                }
            }

            EndModifications();
        }

        /// <summary>
        /// Handles the changes recieved from the GeometryModel
        /// </summary>
        /// <param name="changes">The changes that will be applied.</param>
        private void OnGeometryModelChanged(object sender, GuiModelChanges<string, GuiElementObject> changes)
        {
            // Rebuilds the geometry lists of every item; a reset forces all of them to refresh.
            if(changes.CoreModelChanged)
            {
                foreach (UiBsItem item in GuiObjectList)
                {
                    UpdateObjectChildren(item, changes.Reset);
                }
            }

            if(changes.VisibilityChanged)
            {
                StartModifications();
                foreach (GuiElementObject obj in changes.VisibilityItems)
                {                   
                    // Only composite geometry objects map back to a tree item; all others are
                    // ignored.
                    UiBsItem guiItem = FindBsItemToComposite(obj);
                    if (guiItem != null)
                    {
                        guiItem.Visible = obj.Visible;
                    }
                }
                EndModifications();
            }

            // Forwarded after local updates, so subscribers see tree items whose visibility is
            // already synced.
            if (NotificationsEnabled && GeometryModelChanged != null)
            {
                GeometryModelChanged(sender, changes);
            }
        }

        /// <summary>
        ///  Unmarks the objects that are marked in the GUI.
        /// </summary>
        public override void UnMarkAll()
        {
            StartModifications();

            // Clears geometry marks first; tree marks are cleared afterwards.
            GuiModelGeometryObject.UnMarkAll();

            // The query runs lazily over _mapBsItem; setting Marked does not add or remove map
            // entries, so enumerating it here is allowed.
            foreach (GuiElementBase item in MarkedGuiElements)
            {
                item.Marked = false;
            }
            EndModifications();
        }

        /// <summary>
        /// Returns all Marked UiBsItems
        /// </summary>
        public override IEnumerable<UiBsItem> MarkedGuiElements
        {
            get
            {
                // Deferred query evaluated on each enumeration, so it always reflects the current
                // marks.
                return from g in _mapBsItem.Values where g.Marked == true select g;
            }
        }

        /// <summary>
        /// Returns all selected UiBsItems
        /// </summary>
        public override IEnumerable<UiBsItem> SelectedGuiElements
        {
            get
            {
                return from g in _mapBsItem.Values where g.Selected == true select g;
            }
        }

        /// <summary>
        /// Returns the underlying data model of all selected UiBsItems
        /// </summary>
        public override IEnumerable<Model.BuildingStructure.BsItem> SelectedCoreElements
        {
            get
            {
                var selectedItem = from g in _mapBsItem.Values where g.Selected == true select g;
                var cpiList = new List<Model.BuildingStructure.BsItem>();

                //Convert UiBsItem list to Model.BuildingStructure.BsItem list
                foreach (var item in selectedItem)
                {
                    cpiList.Add(item.Element);
                }

                // Copied into a new list, so later selection changes do not alter the returned
                // result.
                return cpiList;
            }
        }

        /// <summary>
        /// Returns a list of all CpiObjects that are marked, directly or through marked building structure items.
        /// </summary>
        public List<CpiObject> GetAllMarkedGeometryObjects()
        {

            IEnumerable<GuiElementObject> markedGuiElementObjects = GuiModelGeometryObject.MarkedGuiElements;
            IEnumerable<UiBsItem> markedUiBsItems = MarkedGuiElements;

            List<CpiObject> cpiObjList = new List<CpiObject>();

            // A marked root stands for the whole tree, so every top-level item is expanded.
            if (_theTreeRoot.Marked)
            {
                foreach (UiBsItem item in _theTreeRoot.BsItemList)
                {
                    AddCompositeToList(item, cpiObjList);
                }
            }

            // Directly marked objects and composite containers are each added once.
            AddGeometryObjectsToList(markedGuiElementObjects, cpiObjList);

            foreach (UiBsItem item in markedUiBsItems)
            {
                AddCompositeToList(item, cpiObjList);
            }

            return cpiObjList;
        }
        
        /// <summary>
        /// Recursively creates child objects in the gui tree
        /// </summary>
        /// <param name="bsItem">The parent item</param>
        private void CreateChildren(UiBsItem bsItem)
        {
            foreach (IBsItem bsChild in bsItem.Element.Children)
            {
                Model.BuildingStructure.BsItem child = bsChild as Model.BuildingStructure.BsItem;
                if (child != null)
                {
                    UiBsItem guiChild = new UiBsItem();
                    guiChild.Element = child;
                    // Throws if the child BsItem is already mapped, for example when it is
                    // reachable from two parents.
                    _mapBsItem.Add(child, guiChild);

                    if (child.Container != null && child.Container.IsComposite)
                    {
                        _mapComposite.Add(child.Container.ID, guiChild);
                        guiChild.PropertyChanged += OnPropertyChanged;
                    }

                    bsItem.BsItemList.Add(guiChild);
                    CreateChildren(guiChild);
                }
            }
        }

        /// <summary>
        /// Recursively removes child objects of the gui tree from the maps
        /// </summary>
        /// <param name="bsItem">The parent item</param>
        private void RemoveChildren(UiBsItem bsItem)
        {
            foreach (UiBsItem guiChild in bsItem.BsItemList)
            {
                Model.BuildingStructure.BsItem child = guiChild.Element;
                _mapBsItem.Remove(child);

                if (child.Container != null && child.Container.IsComposite)
                {
                    _mapComposite.Remove(child.Container.ID);
                    guiChild.PropertyChanged -= OnPropertyChanged;
                }

                RemoveChildren(guiChild);
            }
        }

        /// <summary>
        /// Updates children objects in the gui tree if needed
        /// </summary>
        /// <param name="bsItem">The parent item</param>
        private void UpdateObjectChildren(UiBsItem bsItem, bool forceUpdate)
        {
            // Children go first, so each level is refreshed bottom-up.
            foreach (UiBsItem obj in bsItem.BsItemList)
            {
                UpdateObjectChildren(obj, forceUpdate);
            }

            if (forceUpdate)
            {
                // Forces a rebuild even when the element reports no need for one.
                bsItem.Element.InvalidateObjectList();
            }

            if (bsItem.Element.ObjectListNeedsUpdate)
            {
                // Rebuilt from scratch; geometry without a GUI counterpart or marked Deleted is
                // left out, and duplicates are skipped.
                bsItem.ObjectList.Clear();
                bsItem.Element.UpdateObjectList(IncludeNegativeObjects);
                foreach (CpiObject cpiObj in bsItem.Element.ObjectList)
                {
                    GuiElementObject guiChild = _guiModelGeometryObject.FindGuiElement(cpiObj);
                    if (guiChild != null)
                    {
                        if (!bsItem.ObjectList.Contains(guiChild) && !guiChild.Element.Deleted)
                        {
                            bsItem.ObjectList.Add(guiChild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the core elements of the given gui objects to the list, skipping those already contained.
        /// </summary>
        /// <param name="guiObjList">The gui objects whose core elements are added.</param>
        /// <param name="cpiObjList">The list to add to.</param>
        private void AddGeometryObjectsToList(IEnumerable<GuiElementObject> guiObjList, List<CpiObject> cpiObjList)
        {
            foreach (GuiElementObject item in guiObjList)
            {
                // Linear Contains makes this quadratic in list size, but it keeps each object at
                // most once.
                if (!cpiObjList.Contains(item.Element))
                {
                    cpiObjList.Add(item.Element);
                }
           }
        }

        /// <summary>
        /// Recursively adds the composite of the item, or its objects and those of its children, to the list.
        /// </summary>
        /// <param name="uiBsItem">The building structure item to add.</param>
        /// <param name="cpiObjList">The list to add to.</param>
        private void AddCompositeToList(UiBsItem uiBsItem, List<CpiObject> cpiObjList)
        {
            // A composite contributes only its container, not its own objects or its children.
            if (uiBsItem.IsComposite)
            {
                // If the container is not a CpiObject, null is added to the list.
                CpiObject container = uiBsItem.Element.Container as CpiObject;
                if (!cpiObjList.Contains(container))
                {
                    cpiObjList.Add(container);
                }
            }
            else
            {
                AddGeometryObjectsToList(uiBsItem.ObjectList, cpiObjList);

                foreach (UiBsItem item in uiBsItem.BsItemList)
                {
                    AddCompositeToList(item, cpiObjList);
                }
            }
        }


    }
}
