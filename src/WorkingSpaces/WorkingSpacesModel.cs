/*
 * Keeps the working spaces of a CPI project in step across several stores: a core model keyed by
 * working-space object ID, a map from parent ID to working-space geometry, the project itself, and
 * an optional model part whose container holds the working-space geometry. SetUpCoreModels loads
 * working spaces from the merged model. Creation, deletion and re-parameterisation run one object
 * at a time on a BackgroundWorker, which reports progress through DispatchWorkingSpaceProcess.
 * Each change of the core model sets IsWorkingSpaceObject on the matching GUI elements, and all
 * the show, hide and select filters rely on that flag. Register and unregister calls must stay
 * paired so every store stays consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Localization.Properties;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Ui;
using QuariNex.Components.Model.Visualisation;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Model.WorkingSpaces
{
    // Working spaces model
	public class WorkingSpacesModel
	{
        // delegate for process handler
        public delegate void WorkingSpaceProcessHandler(WorkingSpaceProcessArgs currentState);

        // Workspace file that can be specified beforehand in the exchange manager configuration
        public const string WorkingSpacesFileKey = "WorkingSpaces";

        /// <summary>
        /// Keyed by the ID of each working space's own geometry object, not by its parent's ID. Its
        /// CoreModelChanged event drives OnCoreModelChanged.
        /// </summary>
        private QuariNex.Components.Model.CPI.CoreModel<string, WorkingSpace> _coreModelWorkingSpace
            = new QuariNex.Components.Model.CPI.CoreModel<string, WorkingSpace>();

        /// <summary>
        /// Dedicated model part for working-space data. It is null until
        /// CreateWorkingSpaceModelPart runs, and null again after Clear(true). Container,
        /// building-model and property-section updates are skipped while it is null.
        /// </summary>
        private CpiObjects _wsModelPart;
        /// <summary>
        /// Container that receives new working-space geometry. InitObjectSection sets it, either by
        /// creating it or by taking it from the first root container of a loaded part.
        /// </summary>
        private Geometry3D.Container _wsContainer;

        /// <summary>
        /// InitObjectSection uses this name to adopt an existing working-space material from a
        /// loaded model part.
        /// </summary>
        private const string MaterialName = "workingspace-mat";
        private Material _wsMaterial;

        /// <summary>
        /// Maps a parent object ID to the working-space geometry objects built for it. Lists hold
        /// no duplicates, and an entry is removed once its list becomes empty.
        /// </summary>
        private Dictionary<string, List<Object3D>> _parentWorkingSpaceRelationship = new Dictionary<string, List<Object3D>>();
        /// <summary>
        /// Used only by CreateNewWsName, to produce the varying part of new working-space names.
        /// </summary>
        private KeyManager<WorkingSpace> _keyManagerWS = new KeyManager<WorkingSpace>();

        /// <summary>
        /// Non-null exactly while a working-space process runs. It stops a second process from
        /// starting and backs IsWorkingSpacesProcessRunning.
        /// </summary>
        private BackgroundWorker _currentBackgroundProcess = null;

        // Event handler to communicate progress of workingspace creation and deletion
        public event WorkingSpaceProcessHandler DispatchWorkingSpaceProcess;

        // Working spaces model constructor
		public WorkingSpacesModel(CPI.Project project)
		{
			// Template of parameters. Creation and apply copy it onto working spaces, and the
			// show-properties methods fill it from existing working spaces.
			WorkingSpaceDefinition = new WorkingSpace();
			CpiProject = project;

		    // Subscribed in the constructor, before any data is loaded, so every later
		    // registration flags its GUI element.
		    _coreModelWorkingSpace.CoreModelChanged += OnCoreModelChanged;
		}

		private void OnCoreModelChanged(object sender, CoreModelChanges<string, WorkingSpace> changes)
		{
            // A reset carries no list of additions, so the whole merged model is scanned;
            // otherwise only the added working spaces are flagged.
            if (changes.Reset)
		    {
		        ResolveGuiReferences();
		        return;
		    }

		    ResolveGuiReferences(changes.Added);
		}


        // 3DModel CPI project
		public CPI.Project CpiProject { get; set; }

        // Working Space definition
        public WorkingSpace WorkingSpaceDefinition { get; set; }

        // Working spaces model part
        public CpiObjects ModelPart { get { return _wsModelPart; } }

        // Material for ws objects
        public Material WsMaterial
        {
            get
            {
                // Created lazily and only once; ambient, specular and diffuse share one colour,
                // with transparency 0.5. The same instance goes onto every new working-space
                // object and into a freshly built model part. InitObjectSection may replace it
                // with a material of the same name from a loaded part.
                if (_wsMaterial == null)
                {
                    _wsMaterial = new Material(Util.Common.CreateID(), MaterialName);
                    var color = new Color(65, 255, 65, 1f);
                    _wsMaterial.Ambient = color;
                    _wsMaterial.Specular = color;
                    _wsMaterial.Diffuse = color;
                    _wsMaterial.Transparency = 0.5f;
                }
                return _wsMaterial;
            }
        }

        // Container to contain ws objects
        public Geometry3D.Container WsContainer { get { return _wsContainer; } }

        // core model to manage core workingspace objects
        public QuariNex.Components.Model.CPI.CoreModel<string, WorkingSpace> CoreModelWorkingSpace { get { return _coreModelWorkingSpace; } }

        // return selected workingspace gui objects
        public IEnumerable<GuiElementObject> SelectedWorkingSpaceObjects { get { return CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Selected && g.IsWorkingSpaceObject); } }

        // return selected workingspace core objects
        public virtual IEnumerable<CpiObject> SelectedCoreWorkingSpaceObjects
        {
            get
            {
                // The filter relies on IsWorkingSpaceObject, which only ResolveGuiReferences sets.
                // The result is copied into a list, so ShowWsPropertiesOfSelected can call Count
                // and ElementAt without re-running the query.
                var wsObjects = CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Selected && g.IsWorkingSpaceObject);
                var result = new List<CpiObject>();
                foreach (var obj in wsObjects)
                {
                    result.Add(obj.Element);
                }
                return result;
            }
        }

        // return visible workingspace gui objects
        public IEnumerable<GuiElementObject> VisibleWorkingSpaceObjects { get { return CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Visible && g.IsWorkingSpaceObject); } }

        // return visible workingspace core objects
        public IEnumerable<CpiObject> VisibleCoreWorkingSpaceObjects
        {
            get
            {
                // Same pattern as the selected variant, filtering on Visible instead. The list is
                // a snapshot taken when the getter runs.
                var wsObjects = CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Visible && g.IsWorkingSpaceObject);
                var result = new List<CpiObject>();
                foreach (var obj in wsObjects)
                {
                    result.Add(obj.Element);
                }
                return result;
            }
        }

        // return marked workingspace gui objects
        public IEnumerable<GuiElementObject> MarkedWorkingSpaceObjects { get { return CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Marked && g.IsWorkingSpaceObject); } }

        // return marked workingspace core objects
        public IEnumerable<CpiObject> MarkedCoreWorkingSpaceObjects
        {
            get
            {
                // Same pattern, filtering on Marked; later changes to marks do not alter a list
                // already returned.
                var wsObjects = CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.Marked && g.IsWorkingSpaceObject);
                var result = new List<CpiObject>();
                foreach (var obj in wsObjects)
                {
                    result.Add(obj.Element);
                }
                return result;
            }
        }

        // return all workingspace gui objects
        public IEnumerable<GuiElementObject> WorkingSpaceObjects { get { return CpiProject.GuiModelCpiObject.GuiObjectList.Where(g => g.IsWorkingSpaceObject); } }

        // return all workingspaces core objects
        public IEnumerable<Object3D> CoreWorkingSpaceObjects
        {
            get
            {
                List<Object3D> result = new List<Object3D>();
                // Walks the core-model keys, which are working-space object IDs, and resolves each
                // one through the project. IDs the project no longer knows, or that do not resolve
                // to an Object3D, are left out.
                foreach (var wsID in _coreModelWorkingSpace.Keys)
                {
                    var cpiObj = CpiProject.FindObject(wsID) as Object3D;
                    if (cpiObj != null)
                    {
                        result.Add(cpiObj);
                    }
                }
                return result;
            }
        }

        // Clear workingspace model
        public void Clear(bool clearModelPart)
        {
            // Only the in-memory registries are emptied; nothing is removed from the project or
            // the merged model here.
            _coreModelWorkingSpace.Clear();
            _parentWorkingSpaceRelationship.Clear();

            // With clearModelPart false, the model part and container survive, so a later
            // CreateWorkingSpaceModelPart call keeps using them. The material is kept in both
            // cases.
            if (clearModelPart && _wsModelPart != null)
            {
                _wsModelPart = null;
                _wsContainer = null;
            }
        }

        // Start modifications to core workingspace model
        public virtual void StartModifications()
        {
            // Opens a batch of registrations on the core model. It is paired with
            // EndModifications, which is also called from the completion handler of a background
            // process.
            _coreModelWorkingSpace.StartModifications();
        }

        // end modifications to core workingspace model
        public virtual void EndModifications()
        {
            _coreModelWorkingSpace.EndModifications();
        }

        // set up of core workingspace model from imported workingsapce definition
        public void SetUpCoreModels(CpiObjects wsModelPart, bool addToMergedModel, string path)
        {
            // Clear(false) keeps an existing model part. In that case CreateWorkingSpaceModelPart
            // returns at once and the wsModelPart passed here is not used.
            Clear(false);
            // first create a cpi model part to collect core objects
            CreateWorkingSpaceModelPart(wsModelPart, path);

            // the resolve reference needs a structure
            ResolveReferences();

            // Merging places the working-space part into the merged model, which
            // ResolveGuiReferences scans on a core-model reset.
            if (addToMergedModel)
            {
                // update the merged model
                var modelParts = new List<ICpiObjects>();
                modelParts.Add(_wsModelPart);
                CpiProject.MergeModelParts(modelParts);
            }
        }

        // Show only ws objects 
        public void ShowOnlyWs()
        {
            // Each visibility and selection helper below does nothing without a project. It wraps
            // its changes in StartModifications and EndModifications on the GUI model.
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Everything is hidden first, so afterwards only elements flagged IsWorkingSpaceObject
            // are visible.
            CpiProject.GuiModelCpiObject.HideAll();
            var wsObjects = WorkingSpaceObjects;
            foreach (var obj in wsObjects)
            {
                obj.Visible = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Show all ws objects
        public void ShowAllWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Unlike ShowOnlyWs, nothing else is hidden; other elements keep their visibility.
            var wsObjects = WorkingSpaceObjects;
            foreach (var obj in wsObjects)
            {
                obj.Visible = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Hide all ws objects
        public void HideAllWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Hides only working-space elements; the visibility of all other elements is left as
            // it is.
            var wsObjects = WorkingSpaceObjects;
            foreach (var obj in wsObjects)
            {
                obj.Visible = false;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Show only selected ws objects
        public void ShowOnlySelectedWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Hides all elements first, including unselected working spaces, then shows the
            // selected working spaces. The selection itself is not changed.
            CpiProject.GuiModelCpiObject.HideAll();
            var selWsObjects = SelectedWorkingSpaceObjects;
            foreach (var obj in selWsObjects)
            {
                obj.Visible = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Show selected ws objects
        public void ShowSelectedWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Makes the selected working-space elements visible without hiding anything.
            var selWsObjects = SelectedWorkingSpaceObjects;
            foreach (var obj in selWsObjects)
            {
                obj.Visible = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // hide selected ws objects
        public void HideSelectedWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Hides the selected working-space elements; other selected elements keep their
            // visibility.
            var selWsObjects = SelectedWorkingSpaceObjects;
            foreach (var obj in selWsObjects)
            {
                obj.Visible = false;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // show the workingspaces of currently visible objects
        public void ShowWsOfVisibleObjects()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // For each visible element, the parent map gives the working-space objects built for
            // it. For example, a visible element with ID A whose map entry holds two working-space
            // objects makes both of their GUI elements visible. Elements without an entry, and
            // working-space objects without a GUI element, are skipped.
            var visibleElements = CpiProject.GuiModelCpiObject.VisibleGuiElements;
            foreach (var guiObj in visibleElements)
            {
                List<Object3D> wsObjects;
                if (_parentWorkingSpaceRelationship.TryGetValue(guiObj.Element.ID, out wsObjects))
                {
                    foreach (var wsObj in wsObjects)
                    {
                        var guiWsObj = CpiProject.GuiModelCpiObject.FindGuiElement(wsObj.ID);
                        if (guiWsObj != null)
                        {
                            guiWsObj.Visible = true;
                        }
                    }
                }
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // show the workingspaces of currently selected objects
        public void ShowWsOfSelectedObjects()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Same lookup as ShowWsOfVisibleObjects, driven by the selection instead of
            // visibility.
            var selectedElements = CpiProject.GuiModelCpiObject.SelectedGuiElements;
            foreach (var obj in selectedElements)
            {
                List<Object3D> wsObjects;
                if (_parentWorkingSpaceRelationship.TryGetValue(obj.Element.ID, out wsObjects))
                {
                    foreach (var wsObj in wsObjects)
                    {
                        var guiWsObj = CpiProject.GuiModelCpiObject.FindGuiElement(wsObj.ID);
                        if (guiWsObj != null)
                        {
                            guiWsObj.Visible = true;
                        }
                    }
                }
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // show the corresponding objects of currently visible workingsaces
        public void ShowObjectsOfVisibleWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            var visibleWsElements = VisibleWorkingSpaceObjects;
            foreach (var guiObj in visibleWsElements)
            {
                // Works in the opposite direction to ShowWsOfVisibleObjects. The core model is
                // keyed by the working-space object's ID, and the working space found names its
                // parent through ParentID; that parent's GUI element is made visible.
                var wsObject = _coreModelWorkingSpace.FindObject(guiObj.Element.ID);
                if (wsObject != null && !string.IsNullOrEmpty(wsObject.ParentID))
                {
                    var guiParent = CpiProject.GuiModelCpiObject.FindGuiElement(wsObject.ParentID);
                    if (guiParent != null)
                    {
                        guiParent.Visible = true;
                    }
                }
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // show the corresponding objects of currently selected workingsaces
        public void ShowObjectsOfSelectedWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Same as ShowObjectsOfVisibleWs, starting from the selected working spaces.
            var selWsElements = SelectedWorkingSpaceObjects;
            foreach (var guiObj in selWsElements)
            {
                var wsObject = _coreModelWorkingSpace.FindObject(guiObj.Element.ID);
                if (wsObject != null && !string.IsNullOrEmpty(wsObject.ParentID))
                {
                    var guiParent = CpiProject.GuiModelCpiObject.FindGuiElement(wsObject.ParentID);
                    if (guiParent != null)
                    {
                        guiParent.Visible = true;
                    }
                }
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Select all ws objects
        public void SelectAllWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Only working-space elements are selected; any existing selection of other elements
            // is kept.
            var wsObjects = WorkingSpaceObjects;
            foreach (var obj in wsObjects)
            {
                obj.Selected = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Deselect all ws objects
        public void DeselectAllWs()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // Only working-space elements are deselected; other selected elements stay selected.
            var wsObjects = WorkingSpaceObjects;
            foreach (var obj in wsObjects)
            {
                obj.Selected = false;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Select visible ws objects only
        public void SelectVisibleWsOnly()
        {
            if (CpiProject == null)
            {
                return;
            }
            CpiProject.GuiModelCpiObject.StartModifications();
            // The whole selection is cleared first, so afterwards it holds only the visible
            // working-space elements.
            CpiProject.GuiModelCpiObject.DeselectAll();
            var visibleWsObjects = VisibleWorkingSpaceObjects;
            foreach (var obj in visibleWsObjects)
            {
                obj.Selected = true;
            }
            CpiProject.GuiModelCpiObject.EndModifications();
        }

        // Create workingspace from visible objects
        public void CreateWsFromVisible()
        {
            if (CpiProject == null)
            {
                return;
            }
            // Runs asynchronously. The call returns once the background process has started, or at
            // once if another process is already running.
            CreateWsFromGeometryObjects(CpiProject.GuiModelCpiObject.VisibleCoreElements);
        }

        // Create workingspace from selected objects
        public void CreateWsFromSelected()
        {
            if (CpiProject == null)
            {
                return;
            }
            // Same as CreateWsFromVisible, using the selected core elements.
            CreateWsFromGeometryObjects(CpiProject.GuiModelCpiObject.SelectedCoreElements);
        }

        // Show of properties for selected workingspace objects
        public void ShowWsPropertiesOfSelected()
        {
            if (CpiProject == null)
            {
                return;
            }
            // The snapshot list is read below with Count and ElementAt. Nothing happens when no
            // working space is selected.
            var selectedObjects = this.SelectedCoreWorkingSpaceObjects;
            if (selectedObjects.Count() > 0)
            {
                int pos = 0;
                // Get first ws and assign it to copy of defined parameter
                // that value will be the base to show for equal properties of selected ws 
                var wsObj = selectedObjects.ElementAt(pos);
                // Works on a copy, so clearing differing values leaves the stored working space
                // unchanged.
                var paramWs = this._coreModelWorkingSpace.FindObject(wsObj.ID).CopyDefinition();
                pos++;

                // iterate on others selected workingspaces
                for (; pos < selectedObjects.Count(); pos++)
                {
                    // Each further working space is compared field by field. A value that differs
                    // becomes NaN (Type becomes null), and once cleared it is no longer compared.
                    // Example: Top values 2, 2, 3 leave Top at 2 after the second and NaN after
                    // the third, while Bottom values 1, 1, 1 keep Bottom at 1.
                    var currentWs = this._coreModelWorkingSpace.FindObject(selectedObjects.ElementAt(pos).ID);
                    // clear definition parameters with not equal values
                    if (!double.IsNaN(paramWs.Top) && paramWs.Top != currentWs.Top) 
                        paramWs.Top = double.NaN;
                    if (!double.IsNaN(paramWs.Bottom) && paramWs.Bottom != currentWs.Bottom) 
                        paramWs.Bottom = double.NaN;
                    if (!double.IsNaN(paramWs.Left) && paramWs.Left != currentWs.Left) 
                        paramWs.Left = double.NaN;
                    if (!double.IsNaN(paramWs.Right) && paramWs.Right != currentWs.Right) 
                        paramWs.Right = double.NaN;
                    if (!double.IsNaN(paramWs.Front) && paramWs.Front != currentWs.Front) 
                        paramWs.Front = double.NaN;
                    if (!double.IsNaN(paramWs.Back) && paramWs.Back != currentWs.Back) 
                        paramWs.Back = double.NaN;
                    if (!double.IsNaN(paramWs.RotationX) && paramWs.RotationX != currentWs.RotationX) 
                        paramWs.RotationX = double.NaN;
                    if (!double.IsNaN(paramWs.RotationY) && paramWs.RotationY != currentWs.RotationY) 
                        paramWs.RotationY = double.NaN;
                    if (!double.IsNaN(paramWs.RotationZ) && paramWs.RotationZ != currentWs.RotationZ) 
                        paramWs.RotationZ = double.NaN;
                    if (paramWs.Type != null && paramWs.Type != currentWs.Type) 
                        paramWs.Type = null;
                }

                // pass the new possible no defined parameters to show up the new parameter
                WorkingSpaceDefinition.UpdateDefinition(paramWs, false);
            }
        }

        // Show of properties for passed workingspace object
        public void ShowWsProperties(QuariNex.Components.Model.CPI.CpiObject wsObject)
        {
            if (CpiProject == null)
            {
                return;
            }
            // The core model is keyed by the working-space object's ID, so wsObject must be the
            // working-space geometry, not its parent. An unknown ID leaves the definition
            // unchanged.
            var obj = _coreModelWorkingSpace.FindObject(wsObject.ID);
            if (obj != null)
            {
                WorkingSpaceDefinition.UpdateDefinition(obj, false);
            }
        }

        // Starts a workingspace process
        // The workingspaces get processed in a separate background thread.
        private void StartWorkingSpaceProcess(IEnumerable<CpiObject> objects, WorkingSpaceActionHandler action, WorkingSpaceProcessArgs.EProcessType actionType)
        {
            // Shared runner for creation, deletion and modification: the action is applied to each
            // object in order on a background thread.
            if (CpiProject == null)
            {
                return;
            }

            // Only one process runs at a time. A call made while one is running returns without
            // queuing anything or sending a notification.
            if (_currentBackgroundProcess != null)
            {
                return;
            }

            // Puts both the core model and the project into modification mode. They stay there
            // until RunWorkerCompleted calls the matching EndModifications, so every change made
            // by the per-object action falls inside one bracket.
            StartModifications();
            CpiProject.StartModifications();

            BackgroundWorker worker = new BackgroundWorker();
            if (worker == null) return;

            // Cancellation requests come from CancelWorkingSpaceProcess.
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            // Set before RunWorkerAsync, so IsWorkingSpacesProcessRunning is already true when
            // this method returns.
            _currentBackgroundProcess = worker;

            // Captured by the lambdas below. DoWork updates it, and the completion handler reports
            // its last value.
            double percentage = 0;
            
            // One args instance is reused and changed for every notification, so subscribers
            // receive the same object in each state.
            WorkingSpaceProcessArgs processArgs = new WorkingSpaceProcessArgs(actionType);
            processArgs.Objects = objects;

            try
            {
                // DoWork runs on a thread-pool thread, so Started and InProcess notifications
                // reach DispatchWorkingSpaceProcess handlers off the caller's thread.
                worker.DoWork += (s, args) =>
                    {
                        // Sets the worker thread's culture through the shared helper before any
                        // work or notification.
                        Util.Common.Helper.SetCurrentThreadCultureInfo();

                        // Notify process started
                        try
                        {
                            if (DispatchWorkingSpaceProcess != null)
                            {
                                processArgs.Message = string.Empty;
                                processArgs.Percentage = percentage;
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.Started;
                                DispatchWorkingSpaceProcess(processArgs);
                            }

                            int i = 0;
                            // objects is enumerated here, on the worker thread. Unless it is a
                            // collection, Count() below enumerates it again for each item.
                            foreach (CpiObject o in objects)
                            {
                                // Cancellation is checked before each object, so an object already
                                // in progress always finishes. Setting args.Cancel makes Cancelled
                                // true in the completion handler.
                                if (worker.CancellationPending)
                                {
                                    args.Cancel = true;
                                    break;
                                }

                                // Notify actual process
                                if (DispatchWorkingSpaceProcess != null)
                                {
                                    i++;
                                    // A fraction from 0 to 1, not a percentage: with 4 objects it
                                    // becomes 0.25, 0.5, 0.75 and 1.0. It is updated only while a
                                    // handler is subscribed; otherwise it stays 0.
                                    percentage = ((double)i / (double)(objects.Count()));

                                    processArgs.Message = string.Empty;
                                    processArgs.Percentage = percentage;
                                    processArgs.State = WorkingSpaceProcessArgs.EProcessState.InProcess;
                                    DispatchWorkingSpaceProcess(processArgs);
                                }

                                // The action is CreateWorkingSpaceObject, DeleteWorkingSpaceObject
                                // or the private ApplyWsProperties, chosen by the public entry
                                // method.
                                action(o);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from any action ends the loop. The Failed state and
                            // message set here are reported by the completion handler, which keeps
                            // the message.
                            if (DispatchWorkingSpaceProcess != null)
                            {
                                processArgs.Message = ex.Message;
                                processArgs.Percentage = percentage;
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.Failed;
                            }
                        }
                    };

                // Acts only on progress reports that carry a string UserState. It sends them as
                // InProcess, or as Interrupted once cancellation is requested, using the integer
                // ProgressPercentage as the percentage.
                worker.ProgressChanged += (obj, args) =>
                {
                    if (args.UserState != null)
                    {
                        if (DispatchWorkingSpaceProcess != null)
                        {
                            processArgs.Message = (string)(args.UserState);
                            processArgs.Percentage = args.ProgressPercentage;

                            if (worker.CancellationPending)
                            {
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.Interrupted;
                            }
                            else
                            {
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.InProcess;
                            }
                            DispatchWorkingSpaceProcess(processArgs);
                        }
                    }
                };

                // Runs after DoWork ends, whether the work finished, was cancelled or caught an
                // exception. It closes both modification scopes opened before the start.
                worker.RunWorkerCompleted += (s, args) =>
                    {
                        CpiProject.EndModifications();
                        EndModifications();

                        // Notify process done or interrupted
                        if (DispatchWorkingSpaceProcess != null)
                        {
                            // Cancellation wins over a Failed state. Otherwise Failed is kept and
                            // every other outcome becomes Done.
                            if (args.Cancelled)
                            {
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.Interrupted;
                            }
                            else if (processArgs.State != WorkingSpaceProcessArgs.EProcessState.Failed)
                            {
                                processArgs.State = WorkingSpaceProcessArgs.EProcessState.Done;
                            }

                            // Only a Failed report keeps its message; every other final state is
                            // sent with an empty one.
                            if (processArgs.State != WorkingSpaceProcessArgs.EProcessState.Failed)
                            {
                                processArgs.Message = string.Empty;
                            }

                            processArgs.Percentage = percentage;
                            DispatchWorkingSpaceProcess(processArgs);
                        }

                        // Cleared last, so a new process can start only after the final
                        // notification has been dispatched.
                        _currentBackgroundProcess = null;
                    };

                    // Starts DoWork on the worker; this method returns right away.
                    worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Resets the guard so a failed setup does not block later processes, then passes
                // the exception on.
                _currentBackgroundProcess = null;
                throw ex;
            }

            return;
        }

        /// <summary>
        /// True from the start of StartWorkingSpaceProcess until its completion handler has
        /// finished.
        /// </summary>
        public bool IsWorkingSpacesProcessRunning
        {
            get
            {
                return _currentBackgroundProcess != null;
            }
        }

        /// <summary>
        /// Only requests cancellation: the loop stops before the next object and the process ends
        /// as Interrupted. Does nothing when no process is running.
        /// </summary>
        public void CancelWorkingSpaceProcess()
        {
            if (_currentBackgroundProcess != null)
            {
                _currentBackgroundProcess.CancelAsync();
            }
        }

        // Create workingspaces for passed cpi objects
        public void CreateWsFromGeometryObjects(IEnumerable<CpiObject> objects)
        {
            // Returns once the process has started; progress and the outcome arrive through
            // DispatchWorkingSpaceProcess.
            StartWorkingSpaceProcess(objects, CreateWorkingSpaceObject, WorkingSpaceProcessArgs.EProcessType.Creation);
        }

        // Delete workingspaces of passed cpi objects
        public void DeleteWorkingSpaces(IEnumerable<CpiObject> objects)
        {
            // The objects passed must be working-space geometry objects, because
            // DeleteWorkingSpaceObject looks each one up by its own ID.
            StartWorkingSpaceProcess(objects, DeleteWorkingSpaceObject, WorkingSpaceProcessArgs.EProcessType.Deletion);
        }

        // Apply of workingspace properties for passed workingspace cpi objects
        public void ApplyWsProperties(IEnumerable<CpiObject> objects)
        {
            // The method group resolves to the private ApplyWsProperties(CpiObject) overload,
            // which matches WorkingSpaceActionHandler. Each working space gets the current
            // WorkingSpaceDefinition.
            StartWorkingSpaceProcess(objects, ApplyWsProperties, WorkingSpaceProcessArgs.EProcessType.Modification);
        }

        // resolve references
        private void ResolveReferences()
        {
            // Without a merged model nothing is registered, and the core model stays empty after
            // Clear.
            if (CpiProject.MergedModel == null)
            {
                return;
            }
            StartModifications();

            // process workingspaces from cpi model
            var cpiWorkingSpaces = CpiProject.MergedModel.WorkingSpaceSection;
            // Entries that are not WorkingSpace instances are skipped. All registrations happen
            // inside a single Start/EndModifications bracket on the core model.
            foreach (var cpiWs in cpiWorkingSpaces.WorkingSpaces)
            {
                var ws = cpiWs as WorkingSpace;
                if (ws == null)
                {
                    continue;
                }

                // resolve references
                ws.ResolveReferences(CpiProject);
                // update dimension values from workingspace object
                ws.UpdateWorkingSpaceObject();

                // register ws objects
                RegisterWorkingSpace(ws);
            }
            EndModifications();
        }

        // register workingspace object
        private void RegisterWorkingSpace(WorkingSpace ws)
        {
            // Registering under the working-space object's ID is what lets FindObject(geoObj.ID)
            // work in delete, apply and the show-properties methods.
            _coreModelWorkingSpace.RegisterObject(ws.WorkingSpaceObjectID, ws);

            // sync with the ws model part!!
            if (_wsModelPart != null)
            {
                // Added to the model part only when it has no working space for this object yet,
                // so loading from a part that already holds it adds no duplicate.
                var wsExist = _wsModelPart.WorkingSpaceSection.FindWorkingSpaceToObject(ws.WorkingSpaceObjectID);
                if (wsExist == null)
                {
                    _wsModelPart.WorkingSpaceSection.AddWorkingSpace(ws);
                }
            }

            var wsObject = ws.WorkingSpaceObject as Object3D;
            // The parent map is updated only when the working space has a parent ID and an
            // Object3D. ShowWsOfVisibleObjects and ShowWsOfSelectedObjects read this map.
            if (!string.IsNullOrEmpty(ws.ParentID) && wsObject != null)
            {
                RegisterParentWorkingSpaceRelationship(ws.ParentID, wsObject);
            }
        }

        // unregister workingspace object
        private void UnRegisterWorkingSpace(WorkingSpace ws)
        {
            // Reverses RegisterWorkingSpace in the opposite order: parent map first, then the
            // model part, then the core model.
            var wsObject = ws.WorkingSpaceObject as Object3D;
            if (!string.IsNullOrEmpty(ws.ParentID) && wsObject != null)
            {
                UnRegisterParentWorkingSpaceRelationship(ws.ParentID, wsObject);
            }

            // sync with the ws model part!!
            if (_wsModelPart != null)
            {
                _wsModelPart.WorkingSpaceSection.RemoveWorkingSpace(ws);
            }
			
            _coreModelWorkingSpace.UnRegisterObject(ws.WorkingSpaceObjectID);
        }

        // register workingspace geometric object
        private void RegisterWorkingSpaceObject(Object3D wsObject)
        {
            // Properties are registered first, then the object in the project. The container and
            // building model are updated only when a model part exists.
            if (CpiProject == null)
            {
                return;
            }

            AddWorkingSpaceProperties(wsObject);
            CpiProject.RegisterCpiObject(wsObject);

            if (_wsModelPart != null)
            {
                _wsContainer.AddGeometryObject(wsObject);
                wsObject.Parent = _wsContainer;
                CpiProject.AddToBuildingModel(_wsModelPart, wsObject);
            }
        }

        // unregister workingspace geometric object
        private void UnRegisterWorkingSpaceObject(Object3D wsObject)
        {
            // Undoes RegisterWorkingSpaceObject and also removes the object from any sets in the
            // project.
            if (CpiProject == null)
            {
                return;
            }
            RemoveWorkingSpaceProperties(wsObject);
            CpiProject.UnRegisterCpiObject(wsObject);

            if (_wsModelPart != null)
            {
                _wsContainer.RemoveElement(wsObject);
                wsObject.Parent = null;
                CpiProject.RemoveFromBuildingModel(_wsModelPart, wsObject); 
            }
            CpiProject.RemoveObjectFromSets(wsObject);
        }

        // add workingspace property descriptions
        private void AddWorkingSpaceProperties(Object3D wsObject)
        {
            // make it identifyable as workingspace

            var property = new QuariNex.Components.Model.CPI.Property(wsObject.ID, "cpiDescription", "xs:string", Resources.Components_TXT_WorkingSpace);
            // Registers two properties: a description holding the localised working-space text,
            // and a component type of "Attribute".
            RegisterWorkingSpaceProperty(property);

            property = new QuariNex.Components.Model.CPI.Property(wsObject.ID, "cpiComponentType", "xs:string", "Attribute");
            RegisterWorkingSpaceProperty(property);
        }

        // remove workingspace properties
        private void RemoveWorkingSpaceProperties(Object3D wsObject)
        {
            // Removes every project property of this object, not only the two added by
            // AddWorkingSpaceProperties.
            if (CpiProject != null)
            {
                CpiProject.UnRegisterCpiProperties(wsObject.ID);
            }

            if (_wsModelPart != null)
            {
                // The property section is sorted by object ID before RemoveProperties runs for
                // this ID.
                _wsModelPart.ObjectSection.PropertySection.SortPropertiesByObjID();
                _wsModelPart.ObjectSection.PropertySection.RemoveProperties(wsObject.ID);
            }
        }

        // adds a new workingspace property
        private void RegisterWorkingSpaceProperty(QuariNex.Components.Model.CPI.Property wsProperty)
        {
            // A null property, or a missing project, is ignored without error.
            if (wsProperty == null || CpiProject == null)
            {
                return;
            }

            CpiProject.RegisterCpiProperty(wsProperty);

            // Also places the property in the model part when one exists.
            if (_wsModelPart != null)
            {
                _wsModelPart.ObjectSection.PropertySection.AddProperty(wsProperty);
            }
        }

        // remove workingspace property
        private void UnRegisterWorkingSpaceProperty(QuariNex.Components.Model.CPI.Property wsProperty)
        {
            if (wsProperty == null || CpiProject == null)
            {
                return;
            }

            // Removes the property from the project, then from the model part by object ID and
            // name.
            CpiProject.UnRegisterCpiProperty(wsProperty);

            if (_wsModelPart != null)
            {
                _wsModelPart.ObjectSection.PropertySection.RemoveProperty(wsProperty.ObjID, wsProperty.Name);
            }
        }

        // register workingspace relationship
        private void RegisterParentWorkingSpaceRelationship(string parentId, Object3D wsObject)
        {
            List<Object3D> objList;
            // Adding the same object twice for one parent still leaves a single entry.
            if (_parentWorkingSpaceRelationship.TryGetValue(parentId, out objList))
            {
                if (!objList.Contains(wsObject))
                {
                    objList.Add(wsObject);
                }
            }
            else
            {
                objList = new List<Object3D>();
                objList.Add(wsObject);
                _parentWorkingSpaceRelationship.Add(parentId, objList);
            }
        }

        // unregister workingspace relationship
        private void UnRegisterParentWorkingSpaceRelationship(string parentId, Object3D wsObject)
        {
            List<Object3D> objList;
            if (_parentWorkingSpaceRelationship.TryGetValue(parentId, out objList))
            {
                if (objList.Contains(wsObject))
                {
                    objList.Remove(wsObject);
                }

                // Empty lists are dropped, so the map holds only parents that still have working
                // spaces.
                if (objList.Count == 0)
                {
                    _parentWorkingSpaceRelationship.Remove(parentId);
                }
            }
        }

        // Resolve relationship between ws and gui objects in all model parts
        private void ResolveGuiReferences()
        {
            // Full rescan used on a core-model reset. It needs both a project and a merged model.
            if (CpiProject == null || CpiProject.MergedModel == null)
            {
                return;
            }

            // for all ws objects!!
            var cpiWorkingSpaces = CpiProject.MergedModel.WorkingSpaceSection;
            foreach (var cpiWs in cpiWorkingSpaces.WorkingSpaces)
            {
                // Entries without an object ID, and IDs with no GUI element, are skipped. The flag
                // is only ever set here, never cleared.
                if (cpiWs != null && cpiWs.WorkingSpaceObjectID != null)
                {
                    var guiObj = CpiProject.GuiModelCpiObject.FindGuiElement(cpiWs.WorkingSpaceObjectID);
                    if (guiObj != null)
                    {
                        guiObj.IsWorkingSpaceObject = true;
                    }
                }
            }
        }

        // Resolve relationship between ws and gui objects in all model parts
        private void ResolveGuiReferences(List<KeyValuePair<string, WorkingSpace>> addedWorkingSpaces)
        {
            // Handles only the entries reported as added by the core model, flagging each matching
            // GUI element.
            if (CpiProject == null)
            {
                return;
            }
            
            // for all ws objects!!
            foreach (var wsObj in addedWorkingSpaces)
            {
                var guiObj = CpiProject.GuiModelCpiObject.FindGuiElement(wsObj.Value.WorkingSpaceObjectID);
                if (guiObj != null)
                {
                    guiObj.IsWorkingSpaceObject = true;
                }
            }
        }

        /// <summary>
        /// Per-object action that StartWorkingSpaceProcess runs on the worker thread.
        /// </summary>
        private delegate void WorkingSpaceActionHandler(CpiObject obj);

        // create a workingspace
        private void CreateWorkingSpaceObject(CpiObject geometryObject)
        {
            // An Object3D input must pass three checks before a working space is built. Members of
            // a composite parent are skipped. The optimal oriented bounding box is computed if
            // missing, and the object is skipped if there is still none. Any box axis shorter than
            // Eps.Point marks the object as flat.
            var geoObj = geometryObject as Object3D;
            if (geoObj != null)
            {
                // does not needed for composite members
                if (geoObj.Parent != null && geoObj.Parent.IsComposite)
                {
                    return;
                }

                // Get opt obb size
                if (geoObj.OptOBB == null)
                {
                    geoObj.UpdateOptOBB(OOBBCalculator.OptOBBStopCriterion);
                }
                if (geoObj.OptOBB == null)
                {
                    return;
                }
                var optOBB = geoObj.OptOBB as OOBB;
                var boundingBox = optOBB.GetAsOBB();
                // All three axes are checked. For example, a plate whose third axis has a quantity
                // below Eps.Point returns here, while an object whose three axes all reach
                // Eps.Point goes on.
                for (int i = 0; i < 3; i++)
                {
                    var axisSize = boundingBox.Axis(i);
                    if (axisSize.Quantity < Eps.Point)
                    {
                        // flat object no ws should be created
                        return;
                    }
                }
            }
            else
            {
                // Of the other inputs only composite containers go on to get a working space.
                var container = geometryObject as Geometry3D.Container;
                // Containers that are not composite, and inputs of any other type, are ignored.
                if (container == null || !container.IsComposite)
                {
                    return;
                }
            }

            // create a ws definition
            var ws = new WorkingSpace();
            // The working space points to the geometry object or composite container it was built
            // for.
            ws.Parent = geometryObject;
            
            var wsName = CreateNewWsName(geometryObject.Name);
            // The ID is the localised working-spaces text, "::" and a fresh ID. The object is in
            // metres and uses the shared material.
            var wsObject = new Object3D(String.Concat(Resources.Components_TXT_WorkingSpaces, "::", Util.Common.CreateID()), wsName, EUnit.m);
            wsObject.Material = WsMaterial;
            
            ws.WorkingSpaceObject = wsObject;
            // Copies the current WorkingSpaceDefinition onto the new working space.
            ws.UpdateDefinition(WorkingSpaceDefinition, true);

            // register this workingspace object
            RegisterWorkingSpaceObject(wsObject);
            // The geometry is registered in the project and container first. The working space
            // then enters the core model, whose change event flags the matching GUI element if one
            // is found.
            RegisterWorkingSpace(ws);
        }

        /// <summary>
        /// Builds a name from the object name and the localised working-space extension format,
        /// filling the format with keys from _keyManagerWS after a reset.
        /// </summary>
        private string CreateNewWsName(string objName)
        {
            // build a ws name, incrementing _ws(_0 / _+n), _ws(_0 / _+n) ...
            _keyManagerWS.Reset();
            var wsName = string.Empty;
            // Repeats with a new key until the formatted name matches no existing working-space
            // object name, so an existing name is never reused.
            while (wsName == string.Empty)
            {
                // objName becomes part of the format string itself, and the key fills that
                // string's placeholder.
                wsName = string.Format(objName + Resources.Components_TXT_WorkingSpaceExtension, _keyManagerWS.CreateKey());
                foreach (var ob in _coreModelWorkingSpace.Values)
                {
                    if (ob.WorkingSpaceObject.Name == wsName)
                    {
                        wsName = string.Empty;
                        break;
                    }
                }
            }
            return wsName;
        }


        // delete a workingspace
        private void DeleteWorkingSpaceObject(CpiObject geometryObject)
        {
            // Only Object3D inputs are handled; anything else is ignored.
            var geoObj = geometryObject as Object3D;
            if (geoObj == null)
            {
                return;
            }

            // The geometry first leaves the project, container and sets. The core working space
            // registered under the same ID is then unregistered.
            UnRegisterWorkingSpaceObject(geoObj);

            var ws = _coreModelWorkingSpace.FindObject(geoObj.ID);
            if (ws != null)
            {
                UnRegisterWorkingSpace(ws);
            }
        }

        // creates a new working space model part
        public void CreateWorkingSpaceModelPart(CpiObjects modelPart, string path)
        {
            // An existing model part is kept. Without a project, nothing happens.
            if (_wsModelPart != null || CpiProject == null)
            {
                return;
            }

            if (modelPart == null)
            {
                _wsModelPart = new CpiObjects();
            }
            else
            {
                _wsModelPart = modelPart;
            }

            InitWorkingSpaceModelPart(_wsModelPart, path);

            // Registered under the file path set by InitCpiContext, which is the fixed path unless
            // the context already had one.
            CpiProject.AddCpiObjects(_wsModelPart.Context.CpiFileNameAndPath, _wsModelPart);
        }

        /// <summary>
        /// initialize a modelpart as working space modelpart
        /// </summary>
        public void InitWorkingSpaceModelPart(ICpiObjects modelpart, string path)
        {
            // Initialises the context first, then the object section, which also sets _wsContainer
            // and may replace _wsMaterial.
            InitCpiContext(modelpart.Context, path);
            InitObjectSection(modelpart.ObjectSection);
        }

        /// <summary>
        /// initialize provided context
        /// </summary>
        private void InitCpiContext(ICpiContext cpiContext, string path)
        {
            // contex already exists
            if (!string.IsNullOrEmpty(cpiContext.CpiFileNameAndPath))
            {
                // An existing file path is kept unchanged.
                return;
            }

            cpiContext.CpiFileNameAndPath = Path.Combine(path, "modelextensions.cpixml"); // File is a fixed name, because we will register the cpi-File name and need therefor always the same modelpart
            // The source format and origin file name are set together with the fixed path.
            cpiContext.SourceFormat = "cpi";
            cpiContext.OriginFileName = WorkingSpacesFileKey;
        }

        /// <summary>
        /// initialize provided object section
        /// </summary>
        private void InitObjectSection(ICpiObjectSection objectSection)
        {
            // if object section is empty initialize a rootcontainer with a container, 
            // else get access to an existing rootcontainer and container
            if (objectSection.CountContainers() == 0)
            {
                // add rootcontainer with container
                var rootContainer = new RootContainer(Util.Common.CreateID(), Resources.Components_TXT_WorkingSpaces);
                // A new container in metres becomes the target for working-space geometry; the
                // section's unit is metres as well, and the material is added to it.
                _wsContainer = new Geometry3D.Container(Util.Common.CreateID(), Resources.Components_TXT_WorkingSpaces);
                _wsContainer.Unit = Util.Unit.ToString(EUnit.m);
                rootContainer.AddContainer(_wsContainer);
                objectSection.AddRootContainer(rootContainer);
                objectSection.Unit = Util.Unit.ToString(EUnit.m);

                //add material for ws container
                objectSection.MaterialSection.AddMaterial(WsMaterial);
                return;
            }

            // For a non-empty section, the first root container's first container is used. If that
            // root holds no containers, _wsContainer keeps its previous value.
            RootContainer rc = objectSection.RootContainers.First() as RootContainer;
            if (rc.ContainersCount > 0)
            {
                _wsContainer = rc.Containers.First() as Geometry3D.Container;
            }

            // A material named MaterialName replaces the lazily created one; with several matches,
            // the last one wins.
            foreach (Material mat in objectSection.MaterialSection.MaterialSet.Values)
            {
                if (mat.Name == MaterialName)
                {
                    _wsMaterial = mat;
                }
            }
        }

        // aplly workingspace properties
        private void ApplyWsProperties(CpiObject obj)
        {
            // Only Object3D inputs are handled; anything else is ignored.
            var geoObj = obj as Object3D;
            if (geoObj == null)
            {
                return;
            }

            // Looked up by the working-space object's own ID; objects that are not registered
            // working spaces are skipped.
            var ws = _coreModelWorkingSpace.FindObject(geoObj.ID);
            if (ws != null)
            {
                // Copies the current definition, in the same way as creation does.
                ws.UpdateDefinition(WorkingSpaceDefinition, true);
            }
        }
	}
}
