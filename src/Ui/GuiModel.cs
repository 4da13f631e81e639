/*
 * Mirrors a CoreModel as GUI elements, one TUIElement per core value, held both in an
 * ObservableCollection and in a dictionary keyed by core value. The constructor builds the
 * elements and subscribes to their PropertyChanged and to the core model's CoreModelChanged;
 * OnChange then adds, removes or rebuilds elements. Element property changes and structural
 * changes are collected into a GuiModelChanges batch. StartModifications and EndModifications nest
 * through a counter, so only the outermost EndModifications raises PreviewGuiModelChanged and
 * GuiModelChanged, once for the whole batch. The selection and visibility helpers wrap their loops
 * in such a batch, and some visibility changes spread to openings and composite children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuariNex.Components.Util;
using System.ComponentModel;

namespace QuariNex.Components.Model.Ui
{
    #region GuiModel

    /// <summary>
    /// TUIElement needs a parameterless constructor because elements are created with new
    /// TUIElement(). TValue serves as the dictionary key, so its equality decides which element a
    /// core value finds.
    /// </summary>
    public class GuiModel<TKey, TValue, TUIElement> where TUIElement : GuiElement<TValue>, new()
    {
        /// <summary>
        /// Raised only from EndModifications, immediately before GuiModelChanged, and never for a
        /// single change outside a batch.
        /// </summary>
        public event GuiModelHandler PreviewGuiModelChanged;
        /// <summary>
        /// Raised either at the end of an outermost batch or directly from OnPropertyChanged for
        /// one change made while no batch is open.
        /// </summary>
        public event GuiModelHandler GuiModelChanged;

        public delegate void GuiModelHandler(
            object sender,
            GuiModelChanges<TKey, TUIElement> changes
            );

        /// <summary>
        /// These names are compared against PropertyChangedEventArgs.PropertyName to sort element
        /// changes into selection, visibility and other changes.
        /// </summary>
        public const string PROPERTY_Selected = "Selected";
        public const string PROPERTY_Visible = "Visible";
        public const string PROPERTY_Expanded = "Expanded";

        #region "ctor"

        public GuiModel(Model.CPI.CoreModel<TKey, TValue> coremodel, string idNamespace)
            : this(coremodel)
        {
            _idNamespace = idNamespace;
        }

        /// <summary>
        /// Elements are created in the core model's enumeration order, so GuiObjectList starts in
        /// that order.
        /// </summary>
        public GuiModel(Model.CPI.CoreModel<TKey, TValue> coremodel)
        {
            IgnoreOpeningsOnVisibilityChange = false;
            NotificationsEnabled = true;
            _coremodel = coremodel;

            foreach (KeyValuePair<TKey, TValue> entry in _coremodel)
            {
                TUIElement uiItem = new TUIElement();

                uiItem.Element = entry.Value;

                // Dictionary.Add throws ArgumentException if two entries hold the same value
                // object, so each core value must appear only once.
                _map.Add(entry.Value, uiItem);
                _objects.Add(uiItem);

                uiItem.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            }
            // Pending core changes are cleared once the elements reflect the current content, and
            // only after that is CoreModelChanged subscribed.
            _coremodel.ClearPendingChanges();

            _coremodel.CoreModelChanged += new Model.CPI.CoreModel<TKey, TValue>.CoreModelHandler(OnChange);
        }

        #endregion

        #region private / internal

        private readonly string _idNamespace;
        /// <summary>
        /// Nesting depth of StartModifications calls; 0 means no batch is open.
        /// </summary>
        int _modificationRunning = 0;
        /// <summary>
        /// Batch being filled while the depth is above zero; it is set to null again once the batch
        /// has been raised or dropped.
        /// </summary>
        GuiModelChanges<TKey, TUIElement> _entryChanges = null;
        private Model.CPI.CoreModel<TKey, TValue> _coremodel;
        /// <summary>
        /// Keyed by core value rather than by key; lookups by key go through the core model first.
        /// </summary>
        protected Dictionary<TValue, TUIElement> _map = new Dictionary<TValue, TUIElement>();

        // Openings: visibility setting will result in odd outcome
        public bool IgnoreOpeningsOnVisibilityChange { get; set; }

        #region "Modifications"

        protected ObservableCollection<TUIElement> _objects = new ObservableCollection<TUIElement>();

        #endregion

        /// <summary>
        /// Expanded changes are ignored completely. With notifications on and no batch open, the
        /// change gets a batch of its own that is raised at once through GuiModelChanged only,
        /// without the preview event. Inside a batch the change is only recorded. With
        /// notifications off, nothing is recorded, even inside a batch.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == PROPERTY_Expanded)
                return;

            if (NotificationsEnabled)
            {
                bool addChanges = false;

                if (_modificationRunning == 0)
                {
                    _entryChanges = new GuiModelChanges<TKey, TUIElement>();
                }

                if (_entryChanges != null)
                {
                    switch (args.PropertyName)
                    {
                        case PROPERTY_Selected:
                            // Selection items are deduplicated, so toggling one element twice in a
                            // batch lists it once.
                            _entryChanges.SelectionChanged = true;
                            {
                                TUIElement uiItem = sender as TUIElement;
                                if (_entryChanges.SelectionItems.Contains(uiItem) == false)
                                    _entryChanges.SelectionItems.Add(uiItem);
                            }
                            addChanges = true;
                            break;

                        case PROPERTY_Visible:
                            _entryChanges.VisibilityChanged = true;
                            // Visibility items are not deduplicated; an element whose Visible
                            // changes twice in one batch appears twice.
                            _entryChanges.VisibilityItems.Add(sender as TUIElement);
                            addChanges = true;
                            break;

                        default:
                            // Any other property is recorded as a name and element pair, once for
                            // each change.
                            _entryChanges.PropertiesChanged.Add(
                                new KeyValuePair<string, TUIElement>(args.PropertyName, sender as TUIElement));
                            addChanges = true;
                            break;
                    }
                }

                // Inside a batch the depth is above zero, so reporting waits for the outermost
                // EndModifications.
                if (addChanges && _modificationRunning == 0 && _entryChanges != null)
                {
                    if (GuiModelChanged != null)
                        GuiModelChanged(this, _entryChanges);
                    _entryChanges = null;
                }
            }
        }

        /// <summary>
        /// Clears the elements only while the core model's notifications are off; otherwise it does
        /// nothing.
        /// </summary>
        public virtual void Reset()
        {
            if (!_coremodel.NotificationsEnabled)
            {
                _objects.Clear();
                _map.Clear();
            }
        }

        #endregion

        #region INTERFACE

        #region List of all items

        public ObservableCollection<TUIElement> GuiObjectList
        {
            get { return _objects; }
        }

        #endregion

        #region Lookup

        /// <summary>
        /// Returns null for a value with no element. A null coreElement makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public virtual TUIElement FindGuiElement(TValue coreElement)
        {
            TUIElement ret;                        
            if (_map.TryGetValue(coreElement, out ret))
            {
                return ret;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Two steps: the core model turns the ID into a value, then the map turns the value into
        /// its element; a miss at either step gives null.
        /// </summary>
        public TUIElement FindGuiElement(TKey elementID)
        {
            TValue tValue;
            if (_coremodel.TryGetValue(elementID, out tValue))
            {
                return FindGuiElement(tValue);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region UpdateOperations

        /// <summary>
        /// Runs inside its own batch, so all the adds and removes of one core change reach
        /// listeners as a single event. This also folds them into a batch the caller may already
        /// have open.
        /// </summary>
        public virtual void OnChange(object sender, Model.CPI.CoreModelChanges<TKey, TValue> changes)
        {
            StartModifications();

            if (changes.Reset)
            {
                // Core model was reset and recreated: the only right thing we can do is to 
                // recreate the map and forget all model perrformed modifications
                if (_entryChanges != null)
                    _entryChanges.Reset = true;

                // On reset all elements are rebuilt, so earlier GUI state such as selection and
                // visibility is lost; old elements are detached so they raise no notifications.
                foreach (TUIElement uiItem in _objects)
                {
                    // -= with a new delegate works because delegates compare equal when they share
                    // the same target and method.
                    uiItem.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                }
                _objects.Clear();
                _map.Clear();

                // Rebuilds from the whole core model, so the new elements start in the default GUI
                // state.
                foreach (KeyValuePair<TKey, TValue> entry in _coremodel)
                {
                    TUIElement uiItem = new TUIElement();
                    uiItem.Element = entry.Value;

                    _map.Add(entry.Value, uiItem);
                    _objects.Add(uiItem);

                    uiItem.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                }

            }
            else
            {
                // Apply changes from core model
                foreach (KeyValuePair<TKey, TValue> entry in changes.Removed)
                {
                    // Values that have no element are skipped without error.
                    if (_map.ContainsKey(entry.Value))
                    {
                        TUIElement uiItem = _map[entry.Value];
                        
                        uiItem.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                        _objects.Remove(uiItem);
                        _map.Remove(entry.Value);

                        // Removed items are reported by their core key together with the element
                        // that was dropped.
                        if (_entryChanges != null)
                            _entryChanges.GuiItemsRemoved.Add(
                                new KeyValuePair<TKey, TUIElement>(entry.Key, uiItem));
                    }
                }

                foreach (KeyValuePair<TKey, TValue> entry in changes.Added)
                {
                    TUIElement uiItem = new TUIElement();
                    uiItem.Element = entry.Value;

                    // Throws ArgumentException if the value already has an element.
                    _map.Add(entry.Value, uiItem);
                    _objects.Add(uiItem);

                    uiItem.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

                    if (_entryChanges != null)
                        _entryChanges.GuiItemsAdded.Add(
                            new KeyValuePair<TKey, TUIElement>(entry.Key, uiItem));

                }

            }

            EndModifications();
        }

        /// <summary>
        /// Gates both the recording in OnPropertyChanged and the raising in EndModifications; a
        /// batch that ends while this is false is discarded.
        /// </summary>
        public bool NotificationsEnabled { get; set; }

        // Direct property change over the core model
        public void NotifyPropertyChanged(string propname)
        {
            foreach (TUIElement uiElement in _objects)
            {
                uiElement.NotifyPropertyChanged(propname);
            }
        }

        #endregion

        #region "Modifications"

        public bool IsModificationRunning
        {
            get { return _modificationRunning > 0; }
        }

        /// <summary>
        /// A new batch is created only at depth 0; nested calls only raise the depth.
        /// </summary>
        public virtual void StartModifications()
        {
            if (_modificationRunning == 0)
            {
                _entryChanges = new GuiModelChanges<TKey, TUIElement>();
            }
            _modificationRunning++;
        }

        /// <summary>
        /// Only the call that closes depth 1 raises the events and drops the batch. Example: Start,
        /// Start, End takes the depth from 2 to 1 and raises nothing; the next End raises both
        /// events and returns to 0. Extra End calls are clamped at 0.
        /// </summary>
        public virtual void EndModifications()
        {
            if (_modificationRunning == 1 && _entryChanges != null)
            {
                if (NotificationsEnabled)
                {                    
                    if (PreviewGuiModelChanged != null)
                        PreviewGuiModelChanged(this, _entryChanges);

                    if (GuiModelChanged != null)
                        GuiModelChanged(this, _entryChanges);
                }

                _entryChanges = null;
            }
            _modificationRunning--;
            if (_modificationRunning < 0)
                _modificationRunning = 0;
        }

        #region "GUI Object Modifications"

        /// <summary>
        /// Each helper here brackets its loop with Start and End, so any PropertyChanged the
        /// elements raise during the loop reaches listeners as one batch.
        /// </summary>
        public virtual void UnMarkAll()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Marked = false;
            }
            EndModifications();
        }

        public void DeselectAll()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Selected = false;
            }
            EndModifications();
        }

        public void SelectAll()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Selected = true;
            }
            EndModifications();
        }


        public void Deselect(TUIElement uiItem)
        {
            StartModifications();
            uiItem.Selected = false;
            EndModifications();
        }

        public void Select(TUIElement uiItem)
        {
            StartModifications();
            uiItem.Selected = true;
            EndModifications();
        }

        public void SelectRange(IEnumerable<TUIElement> uiItems)
        {
            StartModifications();
            foreach (TUIElement uiItem in uiItems)
                uiItem.Selected = true;
            EndModifications();
        }

        public void DeselectRange(IEnumerable<TUIElement> uiItems)
        {
            StartModifications();
            foreach (TUIElement uiItem in uiItems)
                uiItem.Selected = false;
            EndModifications();
        }



        /// <summary>
        /// Flips each element's selection individually, so selected ones become deselected and the
        /// others become selected.
        /// </summary>
        public void ToggleSelection()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Selected = !uiItem.Selected;
            }
            EndModifications();
        }

        /// <summary>
        /// Lazily filtered: it reflects the state at enumeration time, and changing GuiObjectList
        /// while enumerating throws InvalidOperationException.
        /// </summary>
        public virtual IEnumerable<TUIElement> MarkedGuiElements
        {
            get
            {
                return GuiObjectList.Where(g => g.Marked);
            }
        }

        public virtual IEnumerable<TUIElement> SelectedGuiElements
        {
            get
            {
                return GuiObjectList.Where(g => g.Selected);
            }
        }

        /// <summary>
        /// Unlike SelectedGuiElements, this is copied into a list, so later changes do not alter
        /// the returned values.
        /// </summary>
        public virtual IEnumerable<TValue> SelectedCoreElements
        {
            get
            {
                IEnumerable<TUIElement> items = GuiObjectList.Where(g => g.Selected);
                List<TValue> values = new List<TValue>();
                foreach (GuiElement<TValue> item in items)
                    values.Add(item.Element);

                return values;
            }
        }

        public void HideAll()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Visible = false;
            }
            EndModifications();
        }

        public void HideRange(IEnumerable<TUIElement> uiItems)
        {
            StartModifications();
            foreach (TUIElement uiItem in uiItems)
                uiItem.Visible = false;
            EndModifications();
        }

        public void ShowAll()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Visible = true;
            }
            EndModifications();
        }

        public void Hide(TUIElement uiItem)
        {
            StartModifications();
            uiItem.Visible = false;
            EndModifications();
        }

        public void Show(TUIElement uiItem)
        {
            StartModifications();
            uiItem.Visible = true;
            EndModifications();
        }

        /// <summary>
        /// Besides each selected element, it also shows its openings and composite children through
        /// SetVisibilityOfDependentObjects.
        /// </summary>
        public void ShowSelected()
        {
            StartModifications();
            foreach (TUIElement uiItem in this.SelectedGuiElements)
            {
                uiItem.Visible = true;
                SetVisibilityOfDependentObjects(uiItem);
            }
            EndModifications();
        }

        /// <summary>
        /// The nested HideAll does not close the outer batch. Example: A, B and C with only B
        /// selected are all hidden, then B is shown, and listeners get one event covering both
        /// steps.
        /// </summary>
        public void ShowOnlySelected()
        {
            StartModifications();
            HideAll();
            foreach (TUIElement uiItem in this.SelectedGuiElements)
            {
                uiItem.Visible = true;
                SetVisibilityOfDependentObjects(uiItem);
            }
            EndModifications();
        }

        public void HideSelected()
        {
            StartModifications();
            foreach (TUIElement uiItem in this.SelectedGuiElements)
            {
                uiItem.Visible = false;
                SetVisibilityOfDependentObjects(uiItem);
            }
            EndModifications();
        }

        public void ToggleVisibility()
        {
            StartModifications();
            foreach (TUIElement uiItem in GuiObjectList)
            {
                uiItem.Visible = !uiItem.Visible;
            }
            EndModifications();
        }

        /// <summary>
        /// Elements flagged Deleted are excluded here and from the visible lists as well.
        /// </summary>
        public IEnumerable<TUIElement> HiddenGuiElements
        {
            get
            {
                return GuiObjectList.Where(g => !g.Visible && !g.Deleted);
            }
        }

        public IEnumerable<TUIElement> VisibleGuiElements
        {
            get
            {
                return GuiObjectList.Where(g => g.Visible && !g.Deleted);
            }
        }

        public IEnumerable<TValue> VisibleCoreElements
        {
            get
            {
                IEnumerable<TUIElement> items = GuiObjectList.Where(g => g.Visible && !g.Deleted);
                List<TValue> values = new List<TValue>();
                foreach (GuiElement<TValue> item in items)
                    values.Add(item.Element);

                return values;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Gives String.Empty instead of null when no namespace was supplied.
        /// </summary>
        public string IdNamespace
        {
            get 
            {
                if (String.IsNullOrEmpty(_idNamespace))
                {
                    return String.Empty;
                }
                return _idNamespace;
            }
        }

        #region Support for GuiElement Collections with dependent objects

        /// <summary>
        /// Not batched itself; callers such as ShowSelected already have a batch open. Openings are
        /// skipped when IgnoreOpeningsOnVisibilityChange is true, while composite children are
        /// always handled.
        /// </summary>
        public void SetVisibilityOfDependentObjects(TUIElement uiItem)
        {
            if (this.IgnoreOpeningsOnVisibilityChange == false)
                SetVisibilityOfOpenings(uiItem);

            SetVisibilityOfCompositeChildren(uiItem);
        }

        /// <summary>
        /// Acts only when the element is a composite Container, and copies its Visible to every
        /// child element in the 3D, 2D, generic and container lists. Children without an element
        /// are skipped, and each child is cast to TValue, which throws InvalidCastException for a
        /// mismatch.
        /// </summary>
        private void SetVisibilityOfCompositeChildren(TUIElement uiComposite)
        {
            QuariNex.Components.Model.CPI.Container compo
                = uiComposite.Element as QuariNex.Components.Model.CPI.Container;
            if (compo != null)
            {
                if (compo.IsComposite)
                {
                    foreach (QuariNex.Components.CPI.IObject3D child in compo.Objects3D)
                    {
                        TValue value = (TValue)child;
                        TUIElement uiChild = this.FindGuiElement(value);
                        if (uiChild != null)
                        {
                            uiChild.Visible = uiComposite.Visible;
                        }
                    }
                    foreach (QuariNex.Components.CPI.IObject2D child in compo.Objects2D)
                    {
                        TValue value = (TValue)child;
                        TUIElement uiChild = this.FindGuiElement(value);
                        if (uiChild != null)
                        {
                            uiChild.Visible = uiComposite.Visible;
                        }
                    }
                    foreach (QuariNex.Components.CPI.IGenericObject child in compo.GenericObjects)
                    {
                        TValue value = (TValue)child;
                        TUIElement uiChild = this.FindGuiElement(value);
                        if (uiChild != null)
                        {
                            uiChild.Visible = uiComposite.Visible;
                        }
                    }
                    foreach (QuariNex.Components.CPI.IContainer child in compo.Containers)
                    {
                        TValue value = (TValue)child;
                        TUIElement uiChild = this.FindGuiElement(value);
                        if (uiChild != null)
                        {
                            uiChild.Visible = uiComposite.Visible;
                            // The recursion goes further down only through child containers that
                            // are composite themselves; a non-composite child gets the visibility,
                            // but its own children do not.
                            SetVisibilityOfCompositeChildren(uiChild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a 3D element, scans its siblings in Parent.Objects3D and gives the element's
        /// visibility to each Negative one whose RefID equals the element's ID. Parent must be set
        /// for any 3D element passed in.
        /// </summary>
        private void SetVisibilityOfOpenings(TUIElement uiItem)
        {
            bool bVisible = uiItem.Visible;
            if (uiItem.Element is QuariNex.Components.CPI.IObject3D)
            {
                QuariNex.Components.CPI.IObject3D cpiRef = 
                    (QuariNex.Components.CPI.IObject3D)uiItem.Element;
                foreach (QuariNex.Components.CPI.IObject3D cpiItem 
                    in cpiRef.Parent.Objects3D)
                {
                    TValue val = (TValue)cpiItem;
                    QuariNex.Components.CPI.IObject3D cpiOperand = val as QuariNex.Components.CPI.IObject3D;
                    if (cpiOperand.Negative == true && cpiOperand.RefID == cpiRef.ID)
                    {
                        TUIElement uiOpening = FindGuiElement(val);
                        if (uiOpening != null)
                        {
                            uiOpening.Visible = bVisible;
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }


    #endregion

}
