using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

using QuariNex.Components.Model.Ui;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.BuildingStructure;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI;
using QuariNex.Components.Util.IO;

namespace QuariNex.Components.Model.CPI
{
  /// <summary>
  /// Project file representation.
  /// </summary>
  public class Project : ICpiProject
  {
    #region Fields, Instances, Attributes
    /// <summary>
    /// Determines how merging is performed split by either properties, geometry or both.
    /// </summary>
    [Flags]
    public enum EMergedModelOption : int
    {
      /// <summary>
      /// Neither geometry nor properties will be merged.
      /// </summary>
      NotUsed = 0,
      /// <summary>
      /// Only geometry will be merged.
      /// </summary>
      UseGeometry = 1,
      /// <summary>
      /// Only properties will be merged.
      /// </summary>
      UseProperties = 2,
      /// <summary>
      /// Both geometry and properties will be merged.
      /// </summary>
      UseAll = 7,
    }

    public enum PropertyInheritance
    {
      None,
      CompositeLevel,
      ContainerLevel,
    }

    /// <summary>
    /// Interpretation mode of building structure when only partial models are imported into an existing project.
    /// </summary>
    public enum EBuildingStructureUpdateMode
    {
      /// <summary>
      /// Newly inserted nodes are added under their corresponding parents. Obsolete nodes are not removed.
      /// </summary>
      Append,
      /// <summary>
      /// Newly inserted nodes are integrated at apropriate positions in the building structure; 
      /// Obsolete nodes are removed from building structure.
      /// </summary>
      Integrate,
    }

    /// <summary>
    /// Procedural call to indicate reading steps.
    /// </summary>
    public delegate void ReadingCpiFilesProcessHandler(ReadingCpiFilesProcessArgs processState);

    /// <summary>
    /// Procedural call after merging.
    /// </summary>
    public delegate void PostMergingProcessHandler();

    private bool _cancelReading;
    private bool _isReading;
    private ModelMerger _modelMerger;

    private ModelMerger ModelMerger
    {
      get
      {
        if (_modelMerger == null)
        {
          _modelMerger = new ModelMerger(this);
        }
        return _modelMerger;
      }
    }

    private List<ICpiCoreModel> _subCoreModels;

    private GuiModel<string, CpiObjects, GuiElementModelPart> _guiModelModelPart;
    private GuiModel<string, CpiObject, GuiElementObject> _guiModelObject;
    private GuiModel<string, Set, GuiElementSet> _guiModelSet;
    protected GuiModelBsTree _guiModelBsTree;
    private CpiIndexedSerializer _indexedSerializer;
    private const string IndexedDataFile = "$mergedCpiData.cpixml"; // the index holds the merged model, whatever part a caller names
    private MergedModel _mergedModel;

    private CoreModel<string, CpiObjects> _coreModelModelPart = new CoreModel<string, CpiObjects>();
    private CoreModel<string, CpiObject> _coreModelCpiObject = new CoreModel<string, CpiObject>();
    private CoreModel<string, CpiObject> _coreModelVisualisationObject = new CoreModel<string, CpiObject>();
    private CoreModel<string, Set> _coreModelSet = new CoreModel<string, Set>();
    private CoreModel<string, BsItem> _coreModelBuildingStructure = new CoreModel<string, BsItem>();

    /// <summary>
    /// Main constructor.
    /// </summary>
    /// <param name="applicationName">
    /// The name of the host application, which uses Visual Components.
    /// </param>
    public Project(string applicationName)
    {
      ApplicationName = applicationName;
      ApplicationVersion = null;

      Init();
    }

    /// <summary>
    /// Constructor to set an application version string, too.
    /// </summary>
    /// <param name="applicationName">
    /// The name of the host application, which uses Visual Components.
    /// </param>
    /// <param name="applicationVersion">
    /// The version of the host application, which uses Visual Components.
    /// </param>
    public Project(string applicationName, string applicationVersion)
    {
      ApplicationName = applicationName;
      ApplicationVersion = applicationVersion;

      Init();
    }

    private void Init()
    {
      KeepModelParts = true;
      UseMergedModel = false;
      ProgressMonitor = null;
      NotificationsEnabled = true;
      WritingBuildingStructureEnabled = true;
      BuildingStructureUpdateMode = EBuildingStructureUpdateMode.Integrate;
      GeometryOption = CpiXmlReaderBase.EGeometryOption.All;
      IndexedAccess = false;
      LogToConsole = false;

      UpdateBuildingModel = false;

      // The set key manager is bound to the set registry, so new set names are numbered against
      // existing sets.
      _keyManagerCpiSet = new KeyManager<Set>(CoreModelCpiSet);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Project name, that may be used by the host application.
    /// </summary>
    public string ApplicationName { get; set; }

    /// <summary>
    /// Project version, that may be used by the host application.
    /// </summary>
    public string ApplicationVersion { get; set; }

    /// <summary>
    /// Enable write support for building structure.
    /// </summary>
    public bool WritingBuildingStructureEnabled { get; set; }

    /// <summary>
    /// Set the mode how the building structure is updated. This concerns only parcial models.
    /// In Append mode the building structure is enhanced by nodes, but obsolete nodes are not removed.
    /// In Integrate mode new nodes are integrated at the right position in the building structure 
    /// and obsolete nodes are removed.
    /// </summary>
    public EBuildingStructureUpdateMode BuildingStructureUpdateMode { get; set; }

    /// <summary>
    /// Sets the strategy to process cpiXml file by cpiXmlReader.
    /// Must be one of AsInput, AsBrep, DoNotLoad, or AsExtremum.
    /// </summary>
    public CpiXmlReaderBase.EGeometryOption GeometryOption { get; set; }

    /// <summary>
    /// Enables the transformation of a root container. The default is false.
    /// </summary>
    public bool DoRootContainerTransformation { get; set; }

    /// <summary>
    /// Enables or disables indexed properties access. The underlying
    /// datastructure is belos to CALBETO's internal assets and intentionally left
    /// undocumented.
    /// </summary>
    public bool IndexedAccess
    {
      get
      {
        // Indexed access is on exactly when a serializer exists. Turning it off drops the
        // serializer and its indexed data.
        return _indexedSerializer != null;
      }
      set
      {
        if (!value)
        {
          _indexedSerializer = null;
        }
        else
        {
          _indexedSerializer = new CpiIndexedSerializer();
        }
      }
    }

    private bool _keepModelParts = true;
    /// <summary>
    /// When this flag is set modelParts are added to the project's coreModelModelPart dictionary during reading.
    /// Otherwise these structurs are thrown away after reading. Default is true.
    /// </summary>
    public bool KeepModelParts
    {
      get
      {
        return _keepModelParts;
      }
      set
      {
        if (value != _keepModelParts)
        {
          _keepModelParts = value;
        }
      }
    }

    public bool LogToConsole { get; set; }

    private bool _useMergedModel;
    /// <summary>
    /// When this flag is set a merged model is created during reading.
    /// Otherwise these structurs are thrown away after merging. Default is false.
    /// 
    /// If you are using a partial view it is better set this flag to true otherwise CreatePartialView3D will be slower.
    /// </summary>
    public bool UseMergedModel
    {
      get
      {
        return _useMergedModel;
      }
      set
      {
        if (_useMergedModel != value)
        {
          _useMergedModel = value;
          if (!_useMergedModel)
          {
            // Switching merging off discards the merged model at once, so property lookups return
            // empty results from then on.
            _mergedModel = null; // delete existing merged model if one exists
          }
        }
      }
    }

    private bool _resolveSets = true;
    /// <summary>
    /// If set to  false, creation of SubSets will be avoided while reading a new XML file.
    /// </summary>
    public bool ResolveSets
    {
      get
      {
        return _resolveSets;
      }
      set
      {
        _resolveSets = value;
      }
    }

    [Obsolete("This property will soon be removed! Call UseMergedModel instead.")]
    public bool UseCpiPropertyModel
    {
      get { return UseMergedModel; }
      set { UseMergedModel = value; }
    }

    private bool _updateBuildingModel;
    /// <summary>
    /// When this flag is set, the building model is created/updated on reading this cpixml file. 
    /// Otherwise no building model information is generated at all. 
    /// </summary>
    public bool UpdateBuildingModel
    {
      get
      {
        return _updateBuildingModel;
      }
      set
      {
        if (value != _updateBuildingModel)
        {
          _updateBuildingModel = value;
        }
      }
    }
    #endregion

    #region Progress Related
    /// <summary>
    /// Gets or sets a delgate for notification during reading of CPI files.
    /// </summary>
    public event ReadingCpiFilesProcessHandler DispatchReadingCpiFilesProcess;

    /// <summary>
    /// Gets or sets a delgate for after merging.
    /// </summary>
    public event PostMergingProcessHandler DispatchPostMerging;

    /// <summary>
    /// Gets or sets an instance of a ProgressMoitor. Such a monitor lets eg. a GUI application to take
    /// notice on asynchron reading CPI files.
    /// <see cref="ProgressMonitor"/>
    /// </summary>
    public ProgressMonitor ProgressMonitor { get; set; }

    private void InitProgressNotification(int maxFiles, ref ReadingCpiFilesProcessArgs processArgs)
    {
      if (ProgressMonitor != null)
      {
        // The ref args are created only for the event path. With a monitor they stay null, and
        // IncreaseProgress then uses only the monitor.
        ProgressMonitor.Progress.TotalFileCount = maxFiles;
      }
      else if (DispatchReadingCpiFilesProcess != null)
      {
        processArgs = new ReadingCpiFilesProcessArgs();
        processArgs.ProcessState = ReadingCpiFilesProcessArgs.State.ReadingCpiXmlFiles;
        processArgs.MaxFiles = maxFiles;
      }
    }

    public void InitProgressNotification(int maxFiles)
    {
      if (ProgressMonitor != null)
      {
        ProgressMonitor.Progress.TotalFileCount = maxFiles;
      }
    }

    private void IncreaseProgress(string cpiFile, ref ReadingCpiFilesProcessArgs processArgs)
    {
      if (ProgressMonitor != null)
      {
        ProgressMonitor.Progress.CurrentFile = Path.GetFileName(cpiFile);
      }
      else if (DispatchReadingCpiFilesProcess != null)
      {
        // FileNo counts from 1 on the first file. For example, with MaxFiles 3 the handler sees 1,
        // 2, then 3.
        processArgs.FileNo += 1;
        processArgs.CurrentFile = Path.GetFileName(cpiFile);
        DispatchReadingCpiFilesProcess(processArgs);
      }
    }

    public void IncreaseProgress(string cpiFile)
    {
      if (ProgressMonitor != null)
      {
        ProgressMonitor.Progress.CurrentFile = Path.GetFileName(cpiFile);
      }
    }

    private bool IsProgressNotificationEnabledForReading
    {
      get
      {
        return ProgressMonitor != null || DispatchReadingCpiFilesProcess != null;
      }
    }
    #endregion

    /// <summary>
    /// Gets or sets flag to control the execution of notifications.
    /// </summary>
    public bool NotificationsEnabled
    {
      get
      {
        // This reports true only when all five registries have notifications on.
        if (!_coreModelSet.NotificationsEnabled)
        {
          return false;
        }
        if (!_coreModelCpiObject.NotificationsEnabled)
        {
          return false;
        }
        if (!_coreModelModelPart.NotificationsEnabled)
        {
          return false;
        }
        if (!_coreModelBuildingStructure.NotificationsEnabled)
        {
          return false;
        }
        if (!_coreModelVisualisationObject.NotificationsEnabled)
        {
          return false;
        }
        return true;
      }
      set
      {
        _coreModelSet.NotificationsEnabled = value;
        _coreModelCpiObject.NotificationsEnabled = value;
        _coreModelModelPart.NotificationsEnabled = value;
        _coreModelBuildingStructure.NotificationsEnabled = value;
        _coreModelVisualisationObject.NotificationsEnabled = value;
      }
    }

    /// <summary>
    /// StartModifications informs all managers that modification is to come
    /// </summary>
    public virtual void StartModifications()
    {
      _coreModelModelPart.StartModifications();
      _coreModelCpiObject.StartModifications();
      _coreModelSet.StartModifications();
      _coreModelBuildingStructure.StartModifications();
      _coreModelVisualisationObject.StartModifications();
    }

    /// <summary>
    /// EndModification informs all managers that modification is done
    /// </summary>
    public virtual void EndModifications()
    {
      _coreModelModelPart.EndModifications();
      _coreModelCpiObject.EndModifications();
      _coreModelSet.EndModifications();
      _coreModelBuildingStructure.EndModifications();
      _coreModelVisualisationObject.EndModifications();
    }

    /// <summary>
    /// Clears all existing data.
    /// </summary>
    /// <param name="keepModelParts">
    /// If true the project's list of modelparts will be kept. Otherwise the list will be also removed.
    /// </param>
    public virtual void Clear(bool keepModelParts)
    {
      // The model parts and indexed data are dropped only when keepModelParts is false. Objects,
      // sets, building nodes and property caches are always cleared.
      if (!keepModelParts) // if we need to remove all structures
      {
        _coreModelModelPart.Clear();  // including modelPart dict

        if (_indexedSerializer != null)
        {
          _indexedSerializer.Clear();
        }
      }
      _coreModelCpiObject.Clear();  // so, we need to remove all trees anyway (cpi and visu)
      _coreModelVisualisationObject.Clear();
      _coreModelBuildingStructure.Clear();
      _coreModelSet.Clear();
      _propertiesReferencingIds.Clear();
      _mergedModel = null;

      // reset ui models depending on core structures
      if (_guiModelModelPart != null)
      {
        _guiModelModelPart.Reset();
      }
      if (_guiModelSet != null)
      {
        _guiModelSet.Reset();
      }
      if (_guiModelObject != null)
      {
        _guiModelObject.Reset();
      }
      if (_guiModelBsTree != null)
      {
        _guiModelBsTree.Reset();
      }

      // Cached property instances are cleared so values from the old model do not leak into the
      // next load.
      Property.ClearCpiPropertyInstances();
    }

    /// <summary>
    /// Clears all existing data.
    /// </summary>
    public void Clear()
    {
      Clear(false);
    }

    private void ConfigureReader(CpiXmlReaderBase cpiXmlReader)
    {
      // A new ContentUpgrade is created for each configuration, and the reader shares this
      // project's merger.
      cpiXmlReader.ContentUpgrade = new ContentUpgrade();
      cpiXmlReader.GeometryOption = GeometryOption;
      cpiXmlReader.LogToConsole = LogToConsole;
      cpiXmlReader.DoRootContainerTransformation = DoRootContainerTransformation;
      cpiXmlReader.ProgressMonitor = ProgressMonitor;
      cpiXmlReader.ModelMerger = this.ModelMerger;
    }

    public List<string> FindObjectInFiles(string objId, List<string> files)
    {
      List<string> res = new List<string>();
      foreach (string cpixmlFile in files)
      {
        HashSet<string> idList = new HashSet<string>();
        // A file is reported only when its ID list could be read and contains objId.
        bool bResult = CpiXmlReaderBase.ReadIdList(cpixmlFile, idList);
        if (bResult && idList.Contains(objId))
        {
          res.Add(cpixmlFile);
        }
      }
      return res;
    }

    public IProperty ReadCpiProperty(string refId, string name, CpiXmlReaderBase cpiXmlReader, string cpixmlFile)
    {
      IProperty rc = null;
      if (_indexedSerializer != null)
      {
        _indexedSerializer.LogToConsole = LogToConsole;
        rc = _indexedSerializer.ReadCpiProperty(refId, name, IndexedDataFile, cpiXmlReader);
      }
      else
      {
        ConfigureReader(cpiXmlReader);
        cpiXmlReader.Filter.IncludeSection(typeof(ICpiObjectSection), typeof(ICpiPropertySection));
        cpiXmlReader.Filter.IncludeIdForSection(null, typeof(ICpiPropertySection), refId);
        // The geometry option is set after ConfigureReader, so this read skips geometry and keeps
        // only the object and property sections for refId.
        cpiXmlReader.GeometryOption = CpiXmlReaderBase.EGeometryOption.DoNotLoad;
        CpiObjects cpiObjects = cpiXmlReader.ReadCpiFile(cpixmlFile);
        cpiXmlReader.Filter.Clear(); // later reads with this reader read whole files again
        return cpiObjects.ObjectSection.PropertySection.FindProperty(refId, name);
      }
      return rc;
    }

    public List<IProperty> ReadCpiProperties(string refId, CpiXmlReaderBase cpiXmlReader, string cpixmlFile)
    {
      if (_indexedSerializer != null)
      {
        _indexedSerializer.LogToConsole = LogToConsole;
        return _indexedSerializer.ReadCpiProperties(refId, IndexedDataFile, cpiXmlReader);
      }
      // Without indexed access, no properties or geometry are read. The methods return an empty
      // list or false.
      return new List<IProperty>();
    }

    public bool ReadCpiGeometry(IObject3D object3D, CpiXmlReaderBase cpiXmlReader, string cpixmlFile)
    {
      if (_indexedSerializer != null)
      {
        _indexedSerializer.LogToConsole = LogToConsole;
        return _indexedSerializer.ReadCpiGeometry(object3D, IndexedDataFile, cpiXmlReader);
      }
      return false;
    }

    /// <summary>
    /// This method parses and reads all cpixml files included in the specified folder.
    /// Additionally a structured model might be merged into one CpiModel.
    /// Optionally a XML documentation for the merged model can be generated. 
    /// </summary>
    /// <param name="modelPath">Path of the root folder, that includes all cpixml files.</param>
    /// <param name="cpaths"> List of subfolders, that belong to actual project. </param>
    /// <param name="cpiXmlReader"> cpiXmlReader instance
    /// </param>
    /// <returns>
    /// HashSet containing all cpixml file paths as string, that were actually read.
    /// </returns>
    public HashSet<string> ReadProjectFromXml(string modelPath, string[] cpaths, CpiXmlReaderBase cpiXmlReader)
    {
      HashSet<string> readCpixmlFiles = new HashSet<string>();

      // A null modelPath throws here. An empty path or a null reader returns an empty set before
      // anything is cleared.
      if (modelPath.Length == 0)
      {
        return readCpixmlFiles;
      }

      if (cpiXmlReader == null)
      {
        return readCpixmlFiles;
      }

      // Parts are keyed by their full path, as the building-structure lookup expects.
      modelPath = Path.GetFullPath(modelPath);
      _isReading = true;
      try
      {
        // Clearing first makes every read start from empty registries. When KeepModelParts is set,
        // the registered model parts and the indexed data survive.
        Clear(KeepModelParts);

        // A cancellation requested before or during reading is checked between steps.
        // DoInterruptReading clears all data and resets the flags, so an early return leaves an
        // empty project plus the file names collected so far.
        if (DoInterruptReading())
        {
          return readCpixmlFiles;
        }

        ConfigureReader(cpiXmlReader);

        string searchPattern = "*.cpixml";
        string[] files;
        List<string> folderPaths = new List<string>();
        folderPaths.Add(modelPath);
        if (cpaths != null)
        {
          foreach (string cpath in cpaths)
          {
            if (DoInterruptReading()) { return readCpixmlFiles; }
            if (cpath != null)
            {
              // Subfolder paths are joined to the model path. A null entry in cpaths is skipped.
              folderPaths.Add(Path.Combine(modelPath, cpath));
            }
          }
        }

        int totalFiles = 0;
        {
          Dictionary<string, string[]> folderFiles = new Dictionary<string, string[]>();
          foreach (string folderPath in folderPaths)
          {
            if (DoInterruptReading()) { return readCpixmlFiles; }
            // Missing folders are skipped. Only the top level of each folder is searched for
            // "*.cpixml".
            if (Directory.Exists(folderPath))
            {
              files = Directory.GetFiles(folderPath, searchPattern);
              // Dictionary.Add throws if the same folder appears twice. For example, a cpath of ""
              // gives modelPath + "\" and does not collide, but two identical cpaths do.
              folderFiles.Add(folderPath, files);
              totalFiles += files.Length;
            }
          }
          {
            ReadingCpiFilesProcessArgs processArgs = null;
            InitProgressNotification(totalFiles, ref processArgs);
            {
              Dictionary<ICpiContext, KeyValuePair<string, string>> contextFileMap = new Dictionary<ICpiContext, KeyValuePair<string, string>>();
              {
                List<KeyValuePair<string, string>> unsortedFiles = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, string[]> folderFileList in folderFiles)
                {
                  if (DoInterruptReading())
                  {
                    return readCpixmlFiles;
                  }

                  string folder = folderFileList.Key;
                  files = folderFileList.Value;
                  
                  foreach (string file in files)
                  {
                    ICpiContext cpiContext = new CpiContext();

                    // Files whose context cannot be read are left out of the load entirely. The
                    // context object is the dictionary key, so each file needs its own instance.
                    if (CpiXmlReaderBase.ReadCpiXmlContext(file, ref cpiContext))
                    {
                      contextFileMap.Add(cpiContext, new KeyValuePair<string, string>(folder, file));

                      if (DoInterruptReading())
                      {
                        return readCpixmlFiles;
                      }
                    }
                  }
                }

                // we want to merge all geometry in cpiModel
                if (!KeepModelParts)
                {
                  UseMergedModel = true;
                }

                // Files are read in the order given by SortFilesByCreatedDate over their contexts,
                // regardless of the folder they came from.
                unsortedFiles.AddRange(Common.SortFilesByCreatedDate(contextFileMap));

                {
                  CpiObjects previousCpiObjects = null;
                  {
                    ManualResetEvent[] syncEvents = null;

                    foreach (KeyValuePair<string, string> cpiFile in unsortedFiles)
                    {
                      string file = cpiFile.Value;

                      IncreaseProgress(file, ref processArgs);

                      previousCpiObjects = ReadAndMergeInParallel(cpiXmlReader, file, null, previousCpiObjects, syncEvents);

                      // Paths are recorded in lower case to match the lower-cased keys of
                      // CoreModelModelPart.
                      readCpixmlFiles.Add(file.ToLower());

                      if (DoInterruptReading())
                      {
                        return readCpixmlFiles;
                      }
                    }

                    // The loop merges each part one iteration late, so the last part read still
                    // has to be merged here.
                    if (UseMergedModel)
                    {
                      MergeIntoMergedModel(previousCpiObjects, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
      finally
      {
        // The flags are reset even after an exception or an early return, so the next read starts
        // uncancelled.
        _isReading = false;
        _cancelReading = false;
      }
      return readCpixmlFiles;
    }

    /// <summary>
    /// This method parses and reads cpixml files specified in an IEnumerable.
    /// </summary>
    /// <param name="cpiXmlFiles"> IEnumerable with file paths of all cpixml files, that have to be read. 
    /// </param>
    /// <param name="cpiXmlReader"> cpiXmlReader instance
    /// </param>
    /// <returns>
    /// HashSet containing all cpixml file paths as string, that were actually read.
    /// </returns>
    public HashSet<string> ReadProjectFromFiles(IEnumerable<string> cpiXmlFiles, IDictionary<string, CpiObjects> fileModelPartMap, CpiXmlReaderBase cpiXmlReader)
    {
      return ReadProjectFromFiles(cpiXmlFiles, fileModelPartMap, false, cpiXmlReader);
    }
    private HashSet<string> ReadProjectFromFiles(IEnumerable<string> cpiXmlFiles, IDictionary<string, CpiObjects> fileModelPartMap, bool isSortedByDate, CpiXmlReaderBase cpiXmlReader)
    {
      HashSet<string> readCpixmlFiles = new HashSet<string>();

      // Count() enumerates the sequence, and it is enumerated again below, so a lazy sequence is
      // evaluated several times.
      if (cpiXmlFiles.Count() == 0)
        return readCpixmlFiles;

      if (cpiXmlReader == null)
        return readCpixmlFiles;

      _isReading = true;
      try
      {
        Clear(KeepModelParts);

        if (DoInterruptReading())
        {
          return readCpixmlFiles;
        }

        ConfigureReader(cpiXmlReader);

        ReadingCpiFilesProcessArgs processArgs = null;
        int totalFiles = cpiXmlFiles.Count();
        InitProgressNotification(totalFiles, ref processArgs);

        // we want to merge all geometry in cpiModel
        if (!KeepModelParts)
        {
          UseMergedModel = true;
        }

        // The do/while(false) runs once. Callers that have already sorted pass isSortedByDate so
        // the context files are not read twice.
        if (!isSortedByDate)
        {
          do
          {
            Dictionary<ICpiContext, string> sorter = new Dictionary<ICpiContext, string>();
            foreach (string file in cpiXmlFiles)
            {
              ICpiContext cpiContext = new CpiContext();

              if (CpiXmlReaderBase.ReadCpiXmlContext(file, ref cpiContext))
              {
                // Dictionary.Add throws if two contexts compare as equal keys. That depends on how
                // CpiContext defines equality.
                sorter.Add(cpiContext, file);

                if (DoInterruptReading())
                {
                  return readCpixmlFiles;
                }
              }
            }
            cpiXmlFiles = Common.SortFilesByCreatedDate(sorter);
          }
          while (false);
        }

        {
          CpiObjects previousCpiObjects = null;
          {
            ManualResetEvent[] syncEvents = null;

            foreach (string cpiXmlFile in cpiXmlFiles)
            {
              IncreaseProgress(cpiXmlFile, ref processArgs);

              CpiObjects cpiObjectsOfAppendingPart = null;

              if (fileModelPartMap != null)
              {
                // The map is looked up with the path as given, then lower-cased. A file that already
                // has a part is not reported as read, and it is reused instead of being read again,
                // except in AppendIfNewerContent mode.
                if (!fileModelPartMap.TryGetValue(cpiXmlFile, out cpiObjectsOfAppendingPart))
                  fileModelPartMap.TryGetValue(cpiXmlFile.ToLower(), out cpiObjectsOfAppendingPart);
              }

              if (cpiObjectsOfAppendingPart == null)
              {
                readCpixmlFiles.Add(cpiXmlFile.ToLower());
              }

              previousCpiObjects = ReadAndMergeInParallel(cpiXmlReader, cpiXmlFile, cpiObjectsOfAppendingPart, previousCpiObjects, syncEvents);

              if (DoInterruptReading())
              {
                return readCpixmlFiles;
              }
            }

            if (UseMergedModel)
            {
              MergeIntoMergedModel(previousCpiObjects, null);
            }
          }
        }
      }
      finally
      {
        _isReading = false;
        _cancelReading = false;
      }
      return readCpixmlFiles;
    }

    public CpiObjects ReadSingleCpiXml(string cpiXmlFile, CpiXmlReaderBase cpiXmlReader)
    {
      ConfigureReader(cpiXmlReader);

      // KeepModelParts is forced on so the part is registered under its lower-cased path, which
      // the indexer below needs, and restored even when the read throws.
      bool keepModelpartSave = KeepModelParts;
      KeepModelParts = true; // set to true to ensure that the modelpart is regstered unter its pathname

      ReadingCpiFilesProcessArgs processArgs = null;
      InitProgressNotification(1, ref processArgs);
      IncreaseProgress(cpiXmlFile, ref processArgs);

      try
      {
        ReadCpiXmlFile(cpiXmlReader, cpiXmlFile, null);
      }
      finally
      {
        KeepModelParts = keepModelpartSave; // reset old settings
      }

      // The indexer is used on the lower-cased path. If the read failed or returned null, nothing
      // was registered under that key.
      return CoreModelModelPart[cpiXmlFile.ToLower()];
    }

    /// <summary>
    /// This method parses and reads cpixml files specified in an IEnumerable.
    /// It cares doubletted files, such that the latest file is taken.
    /// </summary>
    /// <param name="cpiXmlFiles"> IEnumerable with file paths of all cpixml files, that have to be read. 
    /// </param>
    /// <param name="cpiXmlReader"> cpiXmlReader instance
    /// </param>
    /// <returns>
    /// IEnumerable containing all cpixml file paths as string, that were actually read.
    /// </returns>
    public HashSet<string> UpdateProjectFromFiles(IEnumerable<string> cpiXmlFiles, CpiXmlReaderBase cpiXmlReader)
    {
      HashSet<string> rc = new HashSet<string>();

      if (cpiXmlFiles.Count() == 0)
        return rc;

      if (cpiXmlReader == null)
        return rc;

      _isReading = true;
      try
      {
        // Prepare: We have to remove all modelparts that are now outdated
        List<string> outDatedModelParts = new List<string>();
        // Keys are lower case, so each given file is compared in lower case. A registered part
        // that is absent from the new list is removed.
        foreach (var kvp in CoreModelModelPart)
        {
          string cpiXmlFile = cpiXmlFiles.
            FirstOrDefault((x) => x.ToLower() == kvp.Key);

          if (String.IsNullOrEmpty(cpiXmlFile))
          {
            outDatedModelParts.Add(kvp.Key);
          }
        }

        foreach (string mpKey in outDatedModelParts)
        {
          RemoveCpiObjects(mpKey);
        }

        IEnumerable<string> cpiXmlFilesToRead = cpiXmlFiles; // preset; will be overwritable if appending is limited to once per file

        // The naming is inverted: in every mode except AppendIfNewerContent the files are sorted
        // here and passed on as already sorted.
        bool isSortedByDate = cpiXmlReader.ReadMode != CpiXmlReaderBase.EReadMode.AppendIfNewerContent;
        if (isSortedByDate)
        {
          // Now, check for changes in files (last modifed date differ)
          do
          {
            Dictionary<ICpiContext, string> sorter = new Dictionary<ICpiContext, string>();
            foreach (string file in cpiXmlFiles)
            {
              var fileAsLower = file.ToLower();
              ICpiContext cpiContext = new CpiContext();

              if (CpiXmlReaderBase.ReadCpiXmlContext(file, ref cpiContext))
              {
                CpiObjects cpiObjects = CoreModelModelPart.FindObject(fileAsLower);
                if (cpiObjects != null)
                {
                  // A file whose context is newer than the registered part drops that part, so it
                  // is read again. Otherwise the stored context is reused, so sorting uses the
                  // known creation time.
                  if (cpiContext.CreatedTime.CompareTo(cpiObjects.Context.CreatedTime) > 0)
                  {
                    RemoveCpiObjects(fileAsLower);
                  }
                  else
                  {
                    cpiContext = cpiObjects.Context;
                  }
                }

                sorter.Add(cpiContext, file);
              }
            }
            cpiXmlFilesToRead = Common.SortFilesByCreatedDate(sorter);
          }
          while (false);
        }

        // CoreModelModelPart is passed as the map, so parts still registered are reused instead of
        // read. The nested call clears _isReading and _cancelReading in its own finally.
        rc = ReadProjectFromFiles(cpiXmlFilesToRead, CoreModelModelPart, isSortedByDate, cpiXmlReader);
      }
      finally
      {
        _isReading = false;
      }

      return rc;
    }

    public void AppendProjectFromFiles(Dictionary<string, CpiObjects> cpiXmlFileMap, CpiXmlReaderBase cpiXmlReader)
    {
      if (cpiXmlFileMap.Count() == 0)
      {
        return;
      }

      if (cpiXmlReader == null)
      {
        return;
      }

      _isReading = true;
      ReadProjectFromFiles(cpiXmlFileMap.Keys, cpiXmlFileMap, false, cpiXmlReader);

      _isReading = false;
    }

    /// <summary>
    /// Reads one file while the previous file's model part is merged into the merged model. It
    /// returns the model part that the next call should merge as its "previous". Every caller
    /// passes null for syncEvents, so the threaded branches are never entered and both steps run in
    /// sequence.
    /// </summary>
    private CpiObjects ReadAndMergeInParallel(CpiXmlReaderBase cpiXmlReader, string cpiFile,
      CpiObjects current, CpiObjects previous, ManualResetEvent[] syncEvents)
    {
      // returns cpiObjects mentioned in cpiXmlReader or the current cpiObject if not null
      // this implicite means that cpiObjects of cpiXmlReader are merged here
      // thus this routine could run in parallel and merging will be asynchrone
      // called by readProjectFromXml, readProjectFromFiles, AppendProjectFromFiles, ::for now::      

      if (previous != null)
      {
        MergeIntoMergedModel(previous, syncEvents);
      }
      else
      {
        syncEvents = null;
      }

      // A part already supplied by the caller is not read again, except in AppendIfNewerContent
      // mode. In that mode the existing part is handed to the reader as its CPIObjects, so the
      // file's content is appended into it.
      if (current == null || cpiXmlReader.ReadMode == CpiXmlReaderBase.EReadMode.AppendIfNewerContent) // merge into CpiModel only updatedd content
      {
        if (File.Exists(cpiFile))
        {
          if (cpiXmlReader.ReadMode == CpiXmlReaderBase.EReadMode.AppendIfNewerContent)
          {
            cpiXmlReader.CPIObjects = current;
          }

          ReadCpiXmlFile(cpiXmlReader, cpiFile, syncEvents);
        }
      }

      if (syncEvents != null)
      {
        Process.SynchronizeEvents(syncEvents);
      }

      // When no part was supplied, the reader's CPIObjects is taken. If the file did not exist,
      // this is whatever the reader still holds from an earlier read.
      if (current == null)
      {
        current = cpiXmlReader.CPIObjects;
      }

      return current;
    }

    private void ReadCpiXmlFile(CpiXmlReaderBase cpiXmlReader, string cpiFile, ManualResetEvent[] syncEvents)
    {
      if (syncEvents != null)
      {
        // On the threaded path the read is queued, and the event at index 1 is set once it
        // finishes, whether or not it failed. Exceptions thrown by the read are swallowed.
        ManualResetEvent doneEvent = Process.CreateSyncEvent(syncEvents, 1);
        ThreadPool.QueueUserWorkItem(new WaitCallback(
          delegate
          {
            try
            {
              ReadCpiXmlFile(cpiXmlReader, cpiFile, null);
            }
            catch (Exception)
            {
            }
            finally
            {
              doneEvent.Set();
            }

          })
        );
      }
      else
      {
        CpiObjects cpiObjectsList = cpiXmlReader.ReadCpiFile(cpiFile);

        // In AppendIfNewerContent mode the content went into an existing part, so nothing new is
        // registered. AddCpiObjects also ignores a key that is already present.
        if (KeepModelParts && cpiObjectsList != null && cpiXmlReader.ReadMode != CpiXmlReaderBase.EReadMode.AppendIfNewerContent)
        {
          AddCpiObjects(cpiFile, cpiObjectsList);
        }
      }
    }

    private void MergeIntoMergedModel(CpiObjects modelPart, ManualResetEvent[] syncEvents)
    {
      if (modelPart == null)
      {
        return;
      }
      
      if (syncEvents != null)
      {
        // The merge uses event slot 0 and the read uses slot 1, so SynchronizeEvents waits for
        // both before the next file starts.
        ManualResetEvent doneEvent = Process.CreateSyncEvent(syncEvents, 0);
        ThreadPool.QueueUserWorkItem(new WaitCallback(
          delegate
          {
            try
            {
              MergeIntoMergedModel(modelPart, null);
            }
            catch (Exception)
            {
            }
            finally
            {
              doneEvent.Set();
            }
          }
        ));
      }
      else
      {            
        // Merging happens only while UseMergedModel is on. DispatchPostMerging fires once for each
        // merged part.
        if (UseMergedModel)
        {
          ModelMerger.MergeIntoMergedModel(modelPart, ref _mergedModel);
          if (DispatchPostMerging != null)
          {
            DispatchPostMerging();
          }
        }
        
      }
    }

    #region Cancel Reading
    /// <summary>
    /// Sets the the internal flag and aborts ongoing reading of CPI files
    /// </summary>
    public void CancelReading()
    {
      // Cancellation is only recorded while a read is in progress. The read acts on it at its next
      // DoInterruptReading check.
      if (_isReading)
      {
        _cancelReading = true;
        if (ProgressMonitor != null)
        {
          ProgressMonitor.Interrupt = true;
        }
      }
    }

    /// <summary>
    /// Stops reading of Cpi files in case the flag has been set.
    /// </summary>
    /// <returns></returns>
    internal bool DoInterruptReading()
    {
      // On cancellation all loaded data is cleared, including the model parts, because Clear()
      // passes false. The flag is reset so later reads are not interrupted.
      if (_cancelReading)
      {
        Clear();
        _cancelReading = false;
        _isReading = false;
        if (ProgressMonitor != null)
        {
          this.ProgressMonitor.Interrupt = false;
        }
        return true;
      }
      return false;
    }
    #endregion

    #region MergedModel

    /// <summary>
    /// Merges all availabe model parts into one CpiObjects.
    /// Precisely, this will merge sections either into a new CpiObjects or
    /// into an available _mergedModel.
    /// See underlying merge methods for more details and their limitations.
    /// </summary>
    /// <see cref="MergedModel"/>
    public void MergeModelParts()
    {
      _mergedModel = ModelMerger.MergeModelParts();
    }

    /// <summary>
    /// Merges a given list of CpiObjects into one CpiObjects.
    /// Precisely, this will merge sections either into a new CpiObjects or
    /// into an available _mergedModel.
    /// See underlying merge methods for more details and their limitations.
    /// </summary>
    /// <param name="modelPartList">A list of CpiObjects to merge.</param>
    public void MergeModelParts(IEnumerable<ICpiObjects> modelPartList)
    {
      ModelMerger.MergeModelParts(modelPartList, ref _mergedModel);
    }

    public static bool IsModifiedByOtherUser(CpiObjects modelPart)
    {
      bool modified = false;
      CpiContext context = modelPart.Context as CpiContext;

      string cpixmlfileNameAndPath = context.CpiFileNameAndPath;
      if (File.Exists(cpixmlfileNameAndPath))
      {
        // A context without a recorded write time counts as modified. So does any difference from
        // the file's current LastWriteTime. A missing file counts as not modified.
        if (context.LastWriteTime == null)
        {
          modified = true;
        }
        else
        {
          FileInfo fi = new FileInfo(cpixmlfileNameAndPath);
          if (context.LastWriteTime.Value.CompareTo(fi.LastWriteTime) != 0)
            modified = true;
        }
      }
      return modified;
    }

    /// <summary>
    /// Writes the CPI Xml containing the merged model.
    /// </summary>
    /// <param name="outputFile">Path to an output file.</param>
    /// <param name="cpiContext">Context for output.</param>
    public void WriteMergedModel(string outputFile, CpiContext cpiContext, CpiXmlReaderBase cpiXmlReader)
    {
      // The old output is deleted before the write, so a failed write leaves no file. This method
      // requires _mergedModel to be non-null.
      if (File.Exists(outputFile))
      {
        File.Delete(outputFile);
      }

      CpiContext mergedContext = _mergedModel.Context as CpiContext;
      mergedContext.CopyFrom(cpiContext);
      // Empty application name or version fields in the given context fall back to the project's
      // own values.
      mergedContext.ApplicationName = String.IsNullOrEmpty(cpiContext.ApplicationName) ? ApplicationName : cpiContext.ApplicationName;
      mergedContext.ApplicationVersion = String.IsNullOrEmpty(cpiContext.ApplicationVersion) ? ApplicationVersion : cpiContext.ApplicationVersion;

      QuariNex.Components.CPI.Xml.Common.WriteToFile(_mergedModel, outputFile, WritingBuildingStructureEnabled);
    }

    /// <summary>
    /// Core method to create all required structures during reading and accessing CpiXml files,
    /// such as CoreModelCpiObject, CoreModelSet, project's cpiModel (by underlying methods).
    /// </summary>
    /// <param name="modelPath">The folder, that holds all CpiXml files.</param>
    public void SetUpCoreModels(string modelPath)
    {
      Property.ClearCpiPropertyInstances();

      // When model parts are not kept, the building model is built from the merged model.
      // Otherwise it is built from the folder, or skipped when the path is empty.
      if (!KeepModelParts && MergedModel != null)
      {
        BuildBuildingModel(MergedModel as CpiObjects);
      }
      else if (!String.IsNullOrEmpty(modelPath))
      {
        BuildBuildingModel(modelPath);
      }
      // Set references are resolved after the building model has been built, and the sub core
      // models are set up after that. The indexed model is created only when a merged model
      // exists.
      ResolveReferences();
      SetUpSubCoreModels();

      if (IndexedAccess && MergedModel != null)
      {
        _indexedSerializer.LogToConsole = LogToConsole;
        _indexedSerializer.RemoveFile(IndexedDataFile); // a re-read model replaces its index
        _indexedSerializer.CreateIndexedCpiModel(MergedModel, IndexedDataFile);
      }

    }

    private void SetUpSubCoreModels()
    {
      if (_subCoreModels != null)
      {
        foreach (ICpiCoreModel coreModel in _subCoreModels)
        {
          if (DoInterruptReading())
            break;
          coreModel.SetUpCoreModels(this);
        }
      }
    }

    /// <summary>
    /// Resolves existing Project specific referencing. 
    /// </summary>
    public virtual void ResolveReferences()
    {
      if (_mergedModel != null)
      {
        ResolveReferencesInSets(_mergedModel.ClashSection.SetSection);
        ResolveReferencesInSets(_mergedModel.ObjectSection.SetSection);
      }
    }

    /// <summary>
    /// Resolves existing Project specific referencing. Updatet existing ElementLists.
    /// </summary>
    public void ResolveReferencesInSets(ICpiSetSection setsection)
    {
      ResolveReferencesInSets(setsection, false);
    }

    /// <summary>
    /// Resolves existing Project specific referencing.
    /// </summary>
    /// <param name="setsection"></param>
    /// <param name="reset"> true: delete existing ElementList and create from scratch.
    ///                      false: use existing ElementList if available.</param>
    public void ResolveReferencesInSets(ICpiSetSection setsection, bool reset)
    {
      // When ResolveSets is off, sets stay unresolved and reset is ignored.
      if(!ResolveSets)
      {
        return;
      }
      
      foreach (ISet set in setsection.SetList)
      {
        // DoInterruptReading clears the project when cancellation is pending, so the loop must
        // stop at once.
        if (DoInterruptReading())
          break;

        ObjectSet objSet = set as ObjectSet;
        if (objSet != null)
        {
          if (reset)
            objSet.ClearElementList();

          objSet.ResolveReferences(this);
        }
      }
    }

    /// <summary>
    ///  CpiObjects are detached from CoreModelModelPart
    /// </summary>
    /// <returns>Returns the CpiObjects if a Building Structure Model Part exists in CoreModelModelPart.</returns>
    public CpiObjects FindBuildingStructureModelPart()
    {
      CpiObjects cpiObjects = null;
      foreach (KeyValuePair<string, CpiObjects> kvp in CoreModelModelPart)
      {
        // The first key ending in "buildingstructure.cpixml" wins. Keys are lower case, so the
        // match ignores the case of the original path.
        if (kvp.Key.EndsWith("buildingstructure.cpixml".ToLower()))
        {
          cpiObjects = kvp.Value;
          break;
        }
      }
      return cpiObjects;
    }

    /// <summary>
    /// CpiObjects are detached from CoreModelModelPart
    /// </summary>
    /// <returns>True if a Building Structure Model Part was found in CoreModelModelPart and removed.</returns>
    public bool RemoveBuildingStructureModelPart()
    {
      string keyToRemove = null;
      foreach (KeyValuePair<string, CpiObjects> kvp in CoreModelModelPart)
      {
        if (kvp.Key.EndsWith("buildingstructure.cpixml".ToLower()))
        {
          keyToRemove = kvp.Key;
          break;
        }
      }
      if (keyToRemove != null)
      {
        CoreModelModelPart.Remove(keyToRemove);
        return true;
      }
      return false;
    }

    public void ClearBuildingModel(string cpiPath)
    {
      RemoveBuildingStructureModelPart();
      CoreModelBuildingModel.Clear();
    }

    #region Build Building Structure
    public void BuildBuildingModel(string cpipath)
    {
      if (DoInterruptReading())
      {
        return;
      }

      if (UpdateBuildingModel)
      {
        CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this);
        CpiObjects buildingModelCpiXml = cpiXmlBuildingModelReader.CreateBuildingModel(cpipath, false);
        if (buildingModelCpiXml != null)
        {
          ResolveReferencesInSets(buildingModelCpiXml.BsSection.SetSection);
        }
      }

    }

    public void BuildBuildingModel(CpiObjects mergedModel)
    {
      // An empty building-structure section needs no building model. The null check keeps the
      // BsSection access safe.
      if (mergedModel == null || mergedModel.BsSection.IsEmpty())
      {
        return;
      }
                  
      if (DoInterruptReading())
      {
        return;
      }

      if (UpdateBuildingModel)
      {
        CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this);
        CpiObjects buildingModelCpiXml = cpiXmlBuildingModelReader.CreateBuildingModel(mergedModel, false);
        // CreateBuildingModel's result is used without a null check here, unlike in the path-based
        // overload.
        ResolveReferencesInSets(buildingModelCpiXml.BsSection.SetSection);
      }

    }
    public void UpdateBuildingStructure(string cpiPath)
    {
      if (DoInterruptReading())
      {
        return;
      }

      // The old building-structure part and nodes are dropped before they are rebuilt. The true
      // flag is passed regardless of UpdateBuildingModel.
      ClearBuildingModel(cpiPath);

      CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this);
      CpiObjects buildingModelCpiXml = cpiXmlBuildingModelReader.CreateBuildingModel(cpiPath, true);
      if (buildingModelCpiXml != null)
      {
        ResolveReferencesInSets(buildingModelCpiXml.BsSection.SetSection);
      }
    }

    public void AddToBuildingModel(CpiObjects modelPart, ICpiObject obj)
    {
      if (UpdateBuildingModel)
      {
        CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this);
        cpiXmlBuildingModelReader.InsertIntoBuildingModel(modelPart, obj);
      }
    }

    public void RemoveFromBuildingModel(CpiObjects modelPart, CpiObject obj)
    {
      if (UpdateBuildingModel)
      {
        // This overload passes true for deleteEmptySets.
        CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this, true);
        cpiXmlBuildingModelReader.RemoveFromBuildingModel(modelPart, obj);
      }
    }

    public void RemoveFromBuildingModel(CpiObjects modelPart, CpiObject obj, bool deleteEmptySets)
    {
      if (UpdateBuildingModel)
      {
        CpiXmlBuildingModelReader cpiXmlBuildingModelReader = new CpiXmlBuildingModelReader(this, deleteEmptySets);
        cpiXmlBuildingModelReader.RemoveFromBuildingModel(modelPart, obj);
      }
    }

    #endregion Build Building Structure
    #endregion

    #region Xml Write
    // The idea of this method is to appear transactional and allow users to retry on failures.
    // The method works as follows: we are renaming all existing files in folder cpath to *.xxx, then
    // we try to write expected files. In case of success, old *.xxx are deleted, otherwise original names
    // are propogated back and the exception is rethrown. This will give user utopia of transactional behavior.
    // No registration for updates required.

    /// <summary>
    /// Writes a projects model parts.
    /// </summary>
    /// <param name="cpath">Path to projects folder.</param>
    public void WriteProjectToXML(string cpath)
    {
      int noname = 0;
      Dictionary<string, CpiObjects> realFileNamesMap = new Dictionary<string, CpiObjects>();

      foreach (KeyValuePair<string, CpiObjects> kvp in _coreModelModelPart)
      {
        string fullname = kvp.Value.Context.CpiFileName;
        string fullnameAsLower = fullname.ToLower();
        // Model parts whose file name contains "buildingstructure.cpixml" are written only when
        // WritingBuildingStructureEnabled is set; all other parts are always written.
        bool isBuildingStructureCpixml = fullnameAsLower.IndexOf("buildingstructure.cpixml") >= 0;
        if (!isBuildingStructureCpixml || WritingBuildingStructureEnabled)
        {
          if (fullname.Length == 0)
          {
            // A part with no file name gets "newFile-0.cpixml", "newFile-1.cpixml" and so on,
            // numbered in enumeration order. The name carries no folder, so it is written straight
            // into cpath.
            fullname = string.Format("newFile-{0}", noname++) + ".cpixml";
          }

          string folder = Path.Combine(cpath, Path.GetDirectoryName(fullname));
          if (!Directory.Exists(folder))
          {
            Directory.CreateDirectory(folder);
          }

          FileInfo fi = new FileInfo(fullname);
          string realFileName = Path.Combine(folder, fi.Name);
          // Add throws on a duplicate key, so two model parts that resolve to the same folder and
          // file name abort the loop before any file is written. Files already renamed to "$$$" by
          // then stay renamed.
          realFileNamesMap.Add(realFileName, kvp.Value);

          // check for existing file to move
          string existingFileTmpName = realFileName + Core.TMPFILE_Postfix;
          {
            if (File.Exists(existingFileTmpName))
            {
              File.Delete(existingFileTmpName);
            }
          }

          if (File.Exists(realFileName))
          {
            File.Move(realFileName, existingFileTmpName);
          }
        }
      }

      try
      {
        InitProgressNotification(realFileNamesMap.Count);

        foreach (var kvp in realFileNamesMap)
        {
          string realFileName = kvp.Key;
          IncreaseProgress(realFileName);
          ICpiContext cpiContext = kvp.Value.Context;
          if (string.IsNullOrEmpty(cpiContext.ApplicationName))
          {
            cpiContext.ApplicationName = ApplicationName;
          }
          if (string.IsNullOrEmpty(cpiContext.ApplicationVersion))
          {
            cpiContext.ApplicationVersion = ApplicationVersion;
          }

          CpiXmlWriter cpiXmlWriter = new CpiXmlWriter();
          cpiXmlWriter.ProgressMonitor = ProgressMonitor;
          QuariNex.Components.CPI.Xml.Common.WriteToFile(kvp.Value, realFileName, WritingBuildingStructureEnabled);
        }
      }
      catch (Exception ex)
      {
        // In case of problems rename existing files back to original names
        // and rethrow the exception to be handled by the caller
        foreach (var kvp in realFileNamesMap)
        {
          string realFileName = kvp.Key;
          string existingFileTmpName = realFileName + Core.TMPFILE_Postfix;
          if (File.Exists(realFileName))
          {
            File.Delete(realFileName);
          }
          if (File.Exists(existingFileTmpName))
          {
            File.Move(existingFileTmpName, realFileName);
          }
        }
        // Rethrowing with "throw ex" resets the stack trace to this line. The caller still gets
        // the original exception object.
        throw ex;
      }

      // cleanup
      foreach (var kvp in realFileNamesMap)
      {
        string realFileName = kvp.Key;
        string existingFileTmpName = realFileName + Core.TMPFILE_Postfix;
        if (File.Exists(existingFileTmpName))
        {
          File.Delete(existingFileTmpName);
        }
      }
    }
    #endregion XmlWrite

    /// <summary>
    /// Writes provided CpiObjects to specified filename.
    /// </summary>
    /// <param name="cpiXmlWriter"></param>
    /// <param name="modelPart"></param>
    /// <param name="fileName"></param>
    /// <param name="writeBsSection"></param>
    public void WriteSingleCpiXml(CpiXmlWriter cpiXmlWriter, ICpiObjects modelPart, string fileName, bool writeBsSection)
    {
      InitProgressNotification(1);
      IncreaseProgress(fileName);
      QuariNex.Components.CPI.Xml.Common.WriteToFile(cpiXmlWriter, modelPart, fileName, writeBsSection);
    }
    /// <summary>
    /// Attempts to import each cpi-file in files to path specified by targetPath.
    /// Resulting fullname is given by (targetpath + @"\" + filename).
    /// If enabled, a previous backup is created for each processed file. In case of problems all files will be restored to previous state.
    /// </summary>
    /// <param name="targetPath">Target path to write files.</param>
    /// <param name="files">List of cpi-files to import.</param>
    /// <param name="createBackup">If true, a previous backup is created for each processed file. In case of problems all files will be restored to previous state.</param>
    /// <returns></returns>
    public List<string> ImportCpiFiles(string targetPath, IEnumerable<string> files, bool createBackup)
    {
      return ImportCpiFiles(targetPath, files, false, createBackup);
    }

    /// <summary>
    /// Attempts to import each cpi-file in files to path specified by targetPath.
    /// Resulting fullname is given by (targetpath + @"\" + filename).
    /// If enabled, a previous backup is created for each processed file. In case of problems all files will be restored to previous state.
    /// </summary>
    /// <param name="targetPath">Target path to write files.</param>
    /// <param name="files">List of cpi-files to import.</param>
    /// <param name="createBackup">If true, a previous backup is created for each processed file. In case of problems all files will be restored to previous state.</param>
    /// <returns></returns>
    public List<string> ImportCpiFiles(string targetPath, IEnumerable<string> files, bool delete, bool createBackup)
    {
      List<string> importedFiles = new List<string>();

      // Count() enumerates files, and it is enumerated again for progress and for the copy loop.
      if (files == null || files.Count() == 0)
      {
        return importedFiles;
      }

      if (createBackup)
      {
        // The backup covers the target copies of the given files. On failure they are restored,
        // and the backup is deleted in every case.
        Backup.CreateTemporaryBackup(targetPath, files, false);
      }

      try
      {
        ReadingCpiFilesProcessArgs processArgs = new ReadingCpiFilesProcessArgs();
        InitProgressNotification(files.Count(), ref processArgs);

        foreach (String file in files)
        {
          IncreaseProgress(file, ref processArgs);

          if(File.Exists(file))
          {
            string[]substrings = file.Split('\\', '/');
            // The target name is the last segment after either kind of slash. An existing target
            // is deleted before the move, because File.Move does not overwrite.
            string targetFileName = Path.Combine(targetPath, substrings[substrings.Length-1]);
            
            if(File.Exists(targetFileName))
            {
              File.Delete(targetFileName);
            }

            if(delete)
            {
              File.Move(file, targetFileName);
            }
            else
            {
              File.Copy(file, targetFileName, true);
            }

            importedFiles.Add(targetFileName);
          }
        }
      }
      catch (Exception ex)
      {
        // After a failure no files are reported as imported, even those already copied. Without a
        // backup they are not restored.
        importedFiles.Clear();

        if (createBackup)
        {
          // restore
          Backup.RestoreFromTemporaryBackup(targetPath, files);
        }

        throw ex;
      }
      finally
      {
        if (createBackup)
        {
          Backup.DeleteTemporaryBackup(targetPath, files);
        }
      }

      return importedFiles;
    }

    #region Update Model
    #region CpiObjects

    #region Core models
    /* The following is structured as follows: The members *name* are the core models, the properties *Property*Name* are the UI
       * models of the members *name*. So, basically you need to look at the Core model and the UI model at the same time to understand the
       * documentation.
       */

    #region CpiObjects
    public CoreModel<string, CpiObjects> CoreModelModelPart
    {
      get
      {
        return _coreModelModelPart;
      }
    }

    public GuiModel<string, CpiObjects, GuiElementModelPart> GuiModelModelPart
    {
      get
      {
        if (_guiModelModelPart == null)
        {
          _guiModelModelPart = new GuiModel<string, CpiObjects, GuiElementModelPart>(CoreModelModelPart);
        }
        return _guiModelModelPart;
      }
    }

    public List<KeyValuePair<string, CpiObjects>> GetModelPartsSortedByCreatedDate()
    {
      return GetModelPartsSortedByCreatedDate(null);
    }

    public List<KeyValuePair<string, CpiObjects>> GetModelPartsSortedByCreatedDate(HashSet<string> fileFilter)
    {
      CoreModel<string, CpiObjects> modelParts = _coreModelModelPart;
      // Parts are ordered newest first by their context's creation time. A non-null filter keeps
      // only keys it contains, and keys are lower case.
      IEnumerable<KeyValuePair<string, CpiObjects>> sortedMp =
        from kvp in modelParts
        orderby kvp.Value.Context.CreatedTime descending
        select kvp;

      List<KeyValuePair<string, CpiObjects>> res = new List<KeyValuePair<string, CpiObjects>>();
      foreach (KeyValuePair<string, CpiObjects> kvp in sortedMp)
      {
        if (fileFilter != null)
        {
          if (fileFilter.Contains(kvp.Key))
          {
            res.Add(kvp);
          }
        }
        else
        {
          res.Add(kvp);
        }
      }
      return res;
    }


    /// <summary>
    /// Adds a CpiObjects to the project's coreModelModelPart
    /// </summary>
    /// <param name="key">The CpiObjects identifier. If it already exists nothing will be added.</param>
    /// <param name="cpiobjects">The CpiObjects. Note: Is it possoble to add null object with a key</param>
    public void AddCpiObjects(string key, ICpiObjects cpiobjects)
    {
      // Keys are lower-cased so lookups by path ignore case. An existing key keeps its part, and a
      // null or non-CpiObjects value is stored as null.
      key = key.ToLower();
      if (!_coreModelModelPart.ContainsKey(key))
      {
        _coreModelModelPart.Add(key, cpiobjects as CpiObjects);
      }
    }

    /// <summary>
    /// Removes a CpiObjects from the project's coreModelModelPart
    /// </summary>
    /// <param name="key">The CpiObjects identifier. If it doesn't exists nothing will happen.</param>
    public void RemoveCpiObjects(string key)
    {
      key = key.ToLower();
      if (_coreModelModelPart.ContainsKey(key))
      {
        _coreModelModelPart.Remove(key);
      }
    }

    [Obsolete("Use GetModelPart(fileNameAndPath) instead!")]
    public CpiObjects GetModelPart(string folder, string filename)
    {
      string fileNameAndPath = Path.Combine(folder, filename);
      return GetModelPart(fileNameAndPath);
    }

    public CpiObjects GetModelPart(string fileNameAndPath)
    {
      foreach (var kvp in CoreModelModelPart)
      {
        CpiObjects cpiObjects = kvp.Value;
        // Matching uses an exact, case-sensitive comparison of the stored path, unlike the
        // lower-cased keys.
        if (cpiObjects.Context.CpiFileNameAndPath == fileNameAndPath)
        {
          return cpiObjects;
        }
      }
      return null;
    }
    #endregion

    #region Objects
    public ICpiObject FindObject(string id)
    {
      return _coreModelCpiObject.FindObject(id);
    }

    public IEnumerable<CpiObject> FindObjects(IEnumerable<string> ids)
    {
      var res = new List<CpiObject>();
      foreach (string id in ids)
      {
        CpiObject obj = _coreModelCpiObject.FindObject(id);
        if (obj != null)
          res.Add(obj);
      }

      return res;
    }

    public T FindObject<T>(string id) where T : ICpiObject
    {
      T rc = default(T);

      CpiObject obj = _coreModelCpiObject.FindObject(id);

      ICpiObject iObj = obj;
      // A default of T, usually null, is returned both for an unknown id and for an object of
      // another type.
      if (obj != null && iObj is T)
      {
        rc = (T)iObj;
      }
      return rc;
    }

    public ICpiObject FindVisualisationObject(string id)
    {
      return _coreModelVisualisationObject.FindObject(id);
    }

    public T FindVisualisationObject<T>(string id) where T : ICpiObject
    {
      T rc = default(T);

      CpiObject obj = _coreModelVisualisationObject.FindObject(id);

      ICpiObject iObj = obj;
      if (obj != null && iObj is T)
      {
        rc = (T)iObj;
      }
      return rc;
    }

    /// <summary>
    /// If the object is not yet registered then the object is registered. By call this method set
    /// m_cpiSetManagerUsed to false
    /// </summary>
    public virtual void RegisterCpiObject(ICpiObject iobj)
    {
      CpiObject obj = iobj as CpiObject;

      // A null iobj, or one that is not a CpiObject, throws here on obj.ID.
      _coreModelCpiObject.RegisterObject(obj.ID, obj);
    }

    public virtual void UnRegisterCpiObject(ICpiObject iobj)
    {
      _coreModelCpiObject.UnRegisterObject(iobj.ID);
    }

    public virtual void RegisterVisualisationObject(ICpiObject iobj)
    {
      CpiObject obj = iobj as CpiObject;

      _coreModelVisualisationObject.RegisterObject(obj.ID, obj);
    }

    public virtual void UnRegisterVisualisationObject(ICpiObject iobj)
    {
      _coreModelVisualisationObject.UnRegisterObject(iobj.ID);
    }

    /// <summary>
    /// Added property objects to internal lists
    /// </summary>
    /// <param name="section"></param>
    public void RegisterPropertySectionItems(ICpiPropertySection section)
    {
      this.ModelMerger.MergePropertySection(section, null);
    }

    public void RegisterMaterialSectionItems(ICpiMaterialSection section)
    {
      this.ModelMerger.MergeMaterialSection(section, null);
    }

    /// <summary>
    /// Add sets to available set list.
    /// </summary>
    /// <param name="section"></param>
    public void RegisterSetSectionItems(ICpiSetSection section)
    {
      this.ModelMerger.MergeSetSection(section, null);
    }

    public CoreModel<string, CpiObject> CoreModelCpiObject
    {
      get
      {
        return _coreModelCpiObject;
      }
    }

    public virtual GuiModel<string, CpiObject, GuiElementObject> GuiModelCpiObject
    {
      get
      {
        if (_guiModelObject == null)
        {
          _guiModelObject = new GuiModel<string, CpiObject, GuiElementObject>(CoreModelCpiObject);
        }
        return _guiModelObject;
      }
    }

    public HashSet<string> FindParentContainers(IEnumerable<string> ids, bool includeComposites)
    {
      HashSet<string> res = new HashSet<string>();
      foreach (string id in ids)
      {
        ICpiObject obj = FindObject(id);
        if (obj != null)
        {
          Object3D obj3D = obj as Object3D;
          if (obj3D != null)
          {
            // Every ancestor of an Object3D is collected, composites included, whatever
            // includeComposites says.
            for (IContainerBase p = obj3D.Parent; p != null; p = p.Parent)
            {
              if (!res.Contains(p.ID))
              {
                res.Add(p.ID);
              }
            }
          }

          Container cont = obj as Container;
          if (cont != null)
          {
            for (IContainerBase p = cont.Parent; p != null; p = p.Parent)
            {
              bool isComposite = false;
              Container pAsContainer = p as Container;
              if (pAsContainer != null && pAsContainer.IsComposite)
              {
                isComposite = true;
              }

              // For containers, composite ancestors are skipped unless includeComposites is set.
              // Ancestors above a skipped one are still walked.
              if (includeComposites || !isComposite)
              {
                if (!res.Contains(p.ID))
                {
                  res.Add(p.ID);
                }
              }
            }
          }
        }
      }
      return res;
    }

    public HashSet<string> FindOpenings(IEnumerable<string> ids)
    {
      HashSet<string> res = new HashSet<string>();
      foreach (string id in ids)
      {
        ICpiObject obj = FindObject(id);
        if (obj != null)
        {
          Object3D obj3D = obj as Object3D;
          if (obj3D != null)
          {
            List<Object3D> openingChildren = obj3D.GetOpenings();
            foreach (Object3D openingChild in openingChildren)
            {
              res.Add(openingChild.ID);
            }
            // Openings are collected from Object3D and composite containers only. Ordinary
            // containers contribute nothing.
            continue;
          }

          Container container = obj as Container;
          if (container != null)
          {
            if (container.IsComposite)
            {
              List<Object3D> openingChildren = container.GetOpenings();
              foreach (Object3D openingChild in openingChildren)
              {
                res.Add(openingChild.ID);
              }
            }
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Collects all openings for a given list of Object3D
    /// </summary>
    /// <param name="objects"></param>
    /// <returns></returns>
    public HashSet<Object3D> FindOpenings(IEnumerable<Object3D> objects)
    {
      HashSet<Object3D> res = new HashSet<Object3D>();
      foreach (Object3D obj in objects)
      {
        List<Object3D> openingChildren = obj.GetOpenings();
        if (openingChildren.Count > 0)
        {
          res.UnionWith(openingChildren);
        }
      }
      return res;
    }

    /// <summary>
    /// Collects all openings for a given list of CpiObject
    /// </summary>
    /// <param name="objects"></param>
    /// <returns></returns>
    public List<Object3D> FindOpenings(IEnumerable<CpiObject> objects)
    {
      List<Object3D> res = new List<Object3D>();
      foreach (CpiObject obj in objects)
      {
        Object3D obj3D = obj as Object3D;
        if (obj3D != null)
        {
          List<Object3D> openingChildren = obj3D.GetOpenings();
          if (openingChildren.Count > 0)
          {
            // A list is returned, so an opening shared by two inputs appears twice, unlike the
            // HashSet overloads.
            res.AddRange(openingChildren);
          }
          continue;
        }
        
        Container container = obj as Container;
        if (container != null)
        {
          if (container.IsComposite)
          {
            List<Object3D> openingChildren = container.GetOpenings();
            if (openingChildren.Count > 0)
            {
              res.AddRange(openingChildren);
            }
          }
        }
      }
      return res;
    }

    #endregion Objects

    #region CpiSets
    /// <summary>
    /// If the object is not yet registered then the object is registered.
    /// </summary>
    public virtual void RegisterCpiSet(ISet iset)
    {
      // A set whose ID is already registered is ignored. The one registered first stays.
      if (!_coreModelSet.ContainsKey(iset.ID))
      {
        Set cpiSet = iset as Set;

        _coreModelSet.Add(cpiSet.ID, cpiSet);
      }
    }

    /// <summary>
    /// If the object is registered then the object is unregistered.
    /// </summary>
    public virtual void UnRegisterCpiSet(ISet iset)
    {
      _coreModelSet.UnRegisterObject(iset.ID);
    }

    public ISet FindSet(string id)
    {
      return _coreModelSet.FindObject(id);
    }

    public virtual CoreModel<string, Set> CoreModelCpiSet
    {
      get { return _coreModelSet; }
    }

    public GuiModel<string, Set, GuiElementSet> GuiModelCpiSet
    {
      get
      {
        if (_guiModelSet == null)
        {
          _guiModelSet = new GuiModel<string, Set, GuiElementSet>(CoreModelCpiSet);
        }
        return _guiModelSet;
      }
    }
    #endregion CpiSets

    #region Set keys
    private KeyManager<Set> _keyManagerCpiSet;

    public KeyManager<Set> KeyManagerCpiSet
    {
      get { return _keyManagerCpiSet; }
    }
    #endregion Set keys

    #endregion Core models

    public void AddProperty(Property property, ICpiPropertySection propertySection)
    {
      if (property == null)
      {
        return;
      }

      // A section that is the merged model's own is not edited directly; only the registries are
      // updated. This avoids editing it twice when the section is shared.
      if (_mergedModel == null || _mergedModel.ObjectSection.PropertySection != propertySection)
      {
        propertySection.AddProperty(property);
      }
      RegisterCpiProperty(property);
    }

    /// <summary>
    /// Removes a property.
    /// Attention: You need to update the properties once the changes are done. Otherwise
    /// your model is inconsistent (because the model is open, modifying the structure after reading)
    /// </summary>
    public void RemoveProperty(string objID, string propertyName, ICpiPropertySection propertySection)
    {
      if (_mergedModel == null || _mergedModel.ObjectSection.PropertySection != propertySection)
      {
        propertySection.RemoveProperty(objID, propertyName);
      }
      UnRegisterCpiProperty(objID, propertyName);
    }

    public void RemoveProperties(string objID, ICpiPropertySection propertySection)
    {
      if (_mergedModel == null || _mergedModel.ObjectSection.PropertySection != propertySection)
      {
        propertySection.RemoveProperties(objID);
      }
      UnRegisterCpiProperties(objID);
    }

    public void RemovePropertiesByName(string propertyName, ICpiPropertySection propertySection)
    {
      List<IProperty> removedProperties = propertySection.RemovePropertiesByName(propertyName);
      // Registry entries are dropped only when a merged model exists and the section is a
      // different one. Removals from the merged model's own section leave its registry unchanged.
      if (_mergedModel != null && _mergedModel.ObjectSection.PropertySection != propertySection)
      {
        foreach (var p in removedProperties)
        {
          UnRegisterCpiProperty(p);
        }
      }
    }

    public void RemovePropertiesByRefIdValue(string refIdValue, ICpiPropertySection propertySection)
    {
      HashSet<IProperty> propsToRemove;
      // The cache maps an ID value to the properties that hold it. This finds every property
      // pointing at a removed object without scanning the sections.
      if (_propertiesReferencingIds.TryGetValue(refIdValue, out propsToRemove))
      {
        foreach (var p in propsToRemove)
        {
          RemoveProperty(p.ObjID, p.Name, propertySection);
        }
        // The entry is removed after the loop because RemoveProperty does not touch this cache.
        _propertiesReferencingIds.Remove(refIdValue);
      }
    }

    /// <summary>
    /// Registers a property in a MergedModel
    /// </summary>
    /// <param name="prop"></param>
    public void RegisterCpiProperty(IProperty prop)
    {
      RegisterPropertyReferencingIds(prop);
      // Registering a property with UseMergedModel on creates the merged model on first use.
      if (UseMergedModel)
      {
        if (_mergedModel == null)
        {
          _mergedModel = new MergedModel();
        }
        _mergedModel.RegisterCpiProperty(prop, typeof(ICpiObjectSection));
      }
    }

    public void RegisterCpiProperty(IProperty prop, Type sectionType)
    {
      RegisterPropertyReferencingIds(prop);
      if (UseMergedModel)
      {
        if (_mergedModel == null)
        {
          _mergedModel = new MergedModel();
        }
        _mergedModel.RegisterCpiProperty(prop, sectionType);
      }
    }

    /// <summary>
    /// This property cache is needed for updating refId-properties from the xml file and removing
    /// properties without having to iterate over whole sections, which might be slow especially when building
    /// properties from csv files.
    /// </summary>
    private Dictionary<string, HashSet<IProperty>> _propertiesReferencingIds = new Dictionary<string, HashSet<IProperty>>();

    private void RegisterPropertyReferencingIds(IProperty prop)
    {
      // Only xs:ID and xs:IDREF properties go into the cache, keyed by their value as text. A null
      // value throws here.
      if (prop.DataType == "xs:ID" || prop.DataType == "xs:IDREF")
      {
        string refIdValue = prop.Value.ToString();
        HashSet<IProperty> propsReferencing;
        if (!_propertiesReferencingIds.TryGetValue(refIdValue, out propsReferencing))
        {
          propsReferencing = new HashSet<IProperty>();
          _propertiesReferencingIds.Add(refIdValue, propsReferencing);
        }

        if (!propsReferencing.Contains(prop))
        {
          propsReferencing.Add(prop);
        }
      }
    }

    public Dictionary<string, IProperty> GetPropertiesDictionary(string objID)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.GetPropertiesDictionary(objID, typeof(ICpiObjectSection));
      }
      return new Dictionary<string, IProperty>();
    }

    public IEnumerable<IProperty> FindProperties(string objID)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.FindProperties(objID, typeof(ICpiObjectSection));
      }
      return new List<IProperty>();
    }

    public IEnumerable<IProperty> FindProperties(ICpiObject obj, PropertyInheritance inherit)
    {
      if (_mergedModel == null)
      {
        return new List<IProperty>();
      }

      IEnumerable<IProperty> result = _mergedModel.FindProperties(obj.ID, typeof(ICpiObjectSection));

      // search also in parents
      if (inherit != PropertyInheritance.None)
      {
        Dictionary<string, IProperty> present = new Dictionary<string, IProperty>();
        foreach (IProperty p in result)
        {
          // Add throws if the object itself has two properties with the same name.
          present.Add(p.Name, p);
        }

        // different methods of determining parent object - objects do not have links to their parents!
        IContainer container = obj as IContainer;
        if (container == null)
        {
          Object3D obj3D = obj as Object3D;
          if (obj3D != null)
          {
            container = obj3D.Parent;
          }
        }
        else
        {
          container = container.Parent as IContainer;
        }

        // ContainerLevel walks every ancestor. CompositeLevel stops at the first non-composite
        // container. The object's own values override inherited ones, and nearer ancestors
        // override farther ones.
        while (container != null && (inherit == PropertyInheritance.ContainerLevel || container.IsComposite))
        {
          IEnumerable<IProperty> props = FindProperties(container.ID);
          foreach (IProperty p in props)
          {
            IProperty existing;
            if (!present.TryGetValue(p.Name, out existing))
            {
              present.Add(p.Name, p);
            }
          }

          container = container.Parent as IContainer;
        }
        return present.Values;
      }
      return result;
    }

    public List<IProperty> FindPropertiesByName(string propertyName)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.FindPropertiesByName(propertyName, typeof(ICpiObjectSection));
      }
      // Both name lookups return null, not an empty list, when no merged model exists. Callers
      // must check for null.
      return null;
    }

    public List<IProperty> FindPropertiesByNameAndValue(string propertyName, object value)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.FindPropertiesByNameAndValue(propertyName, value, typeof(ICpiObjectSection));
      }
      return null;
    }

    public IProperty FindProperty(string objID, string propName, Type sectionType)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.FindProperty(objID, propName, sectionType);
      }
      return null;
    }
    public IProperty FindProperty(string objID, string propName)
    {
      if (_mergedModel != null)
      {
        return _mergedModel.FindProperty(objID, propName, typeof(ICpiObjectSection));
      }
      return null;
    }

    public IProperty FindProperty(ICpiObject obj, string propName, PropertyInheritance inherit)
    {

      if (_mergedModel == null)
      {
        return null;
      }

      IProperty prop = _mergedModel.FindProperty(obj.ID, propName, typeof(ICpiObjectSection));

      // search also in parents
      if (prop == null && inherit != PropertyInheritance.None)
      {
        IContainer container = obj as IContainer;
        if (container == null)
        {
          Object3D obj3D = obj as Object3D;
          if (obj3D != null)
          {
            container = obj3D.Parent;
          }
        }
        else
        {
          container = container.Parent as IContainer;
        }

        // The nearest ancestor that has the property wins. The walk follows the same stop rule as
        // FindProperties.
        while (container != null && (inherit == PropertyInheritance.ContainerLevel || container.IsComposite))
        {
          prop = _mergedModel.FindProperty(container.ID, propName, typeof(ICpiObjectSection));
          if (prop != null)
          {
            break;
          }

          container = container.Parent as IContainer;
        }
      }
      return prop;
    }

    public void UnRegisterCpiProperty(IProperty prop)
    {
      if (_mergedModel != null)
      {
        _mergedModel.UnRegisterCpiProperty(prop.ObjID, prop.Name, typeof(ICpiObjectSection));
      }
    }

    public void UnRegisterCpiPropertiesByName(string propertyName)
    {
      if (_mergedModel != null)
      {
        _mergedModel.UnRegisterCpiPropertiesByName(propertyName, typeof(ICpiObjectSection));
      }
    }

    public void UnRegisterCpiProperty(string objID, string propertyName)
    {
      if (_mergedModel != null)
      {
        _mergedModel.UnRegisterCpiProperty(objID, propertyName, typeof(ICpiObjectSection));
      }
    }

    public void UnRegisterCpiProperties(string objID)
    {
      if (_mergedModel != null)
      {
        _mergedModel.UnRegisterCpiProperties(objID, typeof(ICpiObjectSection));
      }
    }

    public bool IsPropertyAvailable(string propertyName)
    {
      return _mergedModel != null && _mergedModel.HasPropertyWithName(propertyName, typeof(ICpiObjectSection));
    }

    /// <summary>
    /// Returns the merged model of all inserted cpi xml files. Thereby Material, Geometry, Property, Set
    /// and Clash Model can be acquired. The BuildModel and CoreModels are attached structures to
    /// traverse the object tree and provide a fast retrieval mechanism.
    /// </summary>
    /// <value>Returns the cpi object model created from the project's cpi xml files
    /// </value>
    public ICpiObjects MergedModel
    {
      get { return _mergedModel; }
    }

    public CoreModel<string, Model.BuildingStructure.BsItem> CoreModelBuildingModel
    {
      get { return _coreModelBuildingStructure; }
    }

    public virtual GuiModelBsTree GuiModelBuildingModel
    {
      get
      {
        if (_guiModelBsTree == null)
        {
          _guiModelBsTree = new GuiModelBsTree(CoreModelBuildingModel, GuiModelCpiObject);
        }
        return _guiModelBsTree;
      }
    }

    #region Not Updated

    /// <summary>
    /// Adds an additional core model to the Project. Sub core models will be traversed along with
    /// all other Core models. Thus, changes, such as adding new model parts, will be notified to sub core models
    /// In addition sub core models generated cpi model objects, will be registered to CoreModelCpiObject and the
    /// unique Id-Generator of Project.
    /// </summary>
    /// <param name="coreModel">The core model to add to subcore models.</param>
    public void AddCpiCoreModel(ICpiCoreModel coreModel)
    {
      if (_subCoreModels == null)
      {
        _subCoreModels = new List<ICpiCoreModel>();
      }
      _subCoreModels.Add(coreModel);
    }

    /// <summary>
    /// Adds an object to an existing object container
    /// </summary>
    public void AddCpiObject(Object3D obj3D, IContainer cpiObjectsContainer, IContainer container)
    {
      if (obj3D != null)
      {
        // connect the CPI and Visualization object
        RegisterCpiObject(obj3D);

        // add the Object3D to its container
        if (cpiObjectsContainer != null && cpiObjectsContainer != container)
        {
          // Objects are added both to the model part container and to the merged container, unless
          // the two are the same instance, so nothing is added twice.
          cpiObjectsContainer.AddGeometryObject(obj3D);
        }
        // add the Object3D to its container
        container.AddGeometryObject(obj3D);

        // now, plug the new item to the building structure
        AddToBuildingModel(_mergedModel, obj3D);
      }
    }

    /// <summary>
    /// Adds an object to an existing object container
    /// </summary>
    public void AddObject3D(Object3D obj3D, IContainer cpiObjectsContainer, IContainer mergedModelContainer)
    {
      if (obj3D != null)
      {
        // With no merged container the object is only added to the model part container. It is not
        // registered and is not put into the building structure.
        if (mergedModelContainer != null)
        {
          // connect the CPI and Visualization object
          RegisterCpiObject(obj3D);
        }

        // add the Object3D to its container
        if (cpiObjectsContainer != null && cpiObjectsContainer != mergedModelContainer)
        {
          cpiObjectsContainer.AddGeometryObject(obj3D);
        }

        if (mergedModelContainer != null)
        {
          // add the Object3D to its container
          mergedModelContainer.AddGeometryObject(obj3D);
        }

        if (mergedModelContainer != null)
        {
          // now, plug the new item to the building structure
          AddToBuildingModel(_mergedModel, obj3D);
        }
      }
    }

    /// <summary>
    /// Adds a composite object to an existing object container
    /// </summary>
    public void AddCpiObject(Container c, IContainer cpiObjectsContainer, IContainer mergedModelContainer)
    {
      // it is important that not only the composite is registered, but also all contained objects,
      // in order to ensure that all references into the inserted comonsite object do not become null

      if (c != null && c.IsComposite)
      {
        // Child objects are registered too so that references into the composite still resolve.
        // Only direct children of each type are enumerated here, as returned by GetChildren.
        if (mergedModelContainer != null)
        {
          RegisterCpiObject(c);

          // register all contained Object3Ds
          foreach (Object3D cpiObject in c.GetChildren(typeof(Object3D)))
          {
            RegisterCpiObject(cpiObject);
          }

          // register all contained Container
          foreach (Container cpiComposite in c.GetChildren(typeof(Container)))
          {
            RegisterCpiObject(cpiComposite);
          }
        }

        // add the Container to its container
        cpiObjectsContainer.AddContainer(c);

        if (cpiObjectsContainer != mergedModelContainer && mergedModelContainer != null)
        {
          mergedModelContainer.AddContainer(c);
        }

        if (mergedModelContainer != null)
        {
          // now, plug the new item to the building structure
          AddToBuildingModel(_mergedModel, c);
        }
      }
    }

    /// <summary>
    /// Replaces an object3D through a composite
    /// </summary>
    /// <param name="obj3D">the object3d to replace</param>
    /// <param name="cpiObjectsContainer">the container of the object3d</param>
    /// <param name="parentContainer">the merged model container of the object3d</param>
    /// <param name="cont">the composite to replace the object3d by</param>
    public void ReplaceObject3DByComposite(Object3D obj3D, IContainer cpiObjectsContainer, ICpiObjects cpiObjects, Container cont, IContainer parentContainer)
    {
      RemoveObject3DStructure(obj3D, cpiObjectsContainer, cpiObjects, parentContainer);

      AddCpiObject(cont, cpiObjectsContainer, parentContainer);
    }

    /// <summary>
    /// Replaces a composite by an object3d
    /// </summary>
    /// <param name="cont">the composite to be replaced</param>
    /// <param name="cpiObjectsContainer">the container of the composite</param>
    /// <param name="obj3D">the object3D replacing the composite</param>
    public void ReplaceCompositeByObject3D(Container cont, IContainer cpiObjectsContainer, ICpiObjects cpiObjects, Object3D obj3D, IContainer modelPartParentContainer, IContainer parentContainer)
    {
      RemoveCompositeStructure(cont, cpiObjectsContainer, cpiObjects);
      if (cpiObjectsContainer != null)
      {
        // The old container is removed from its parent in the model part before the replacement is
        // added.
        modelPartParentContainer.RemoveContainer(cpiObjectsContainer);
      }

      AddObject3D(obj3D, modelPartParentContainer, parentContainer);
    }

    /// <summary>
    /// Replaces a composite by another composite
    /// </summary>
    /// <param name="cpiObjectsComposite">the composite to be replaced</param>
    /// <param name="cpiObjectsContainer">the composite container to be replaced</param>
    /// <param name="newCont">the composite replacing the old one</param>
    public void ReplaceCompositeByComposite(
      Container cpiObjectsComposite, IContainer cpiObjectsContainer,
      ICpiObjects cpiObjects,
      Container newCont, IContainer modelPartParentContainer, IContainer parentContainer)
    {
      RemoveCompositeStructure(cpiObjectsComposite, cpiObjectsContainer, cpiObjects);
      if (cpiObjectsContainer != null)
      {
        modelPartParentContainer.RemoveContainer(cpiObjectsContainer);
      }

      AddCpiObject(newCont, modelPartParentContainer, parentContainer);
    }

    private void RemoveCompositeStructure(Container cpiObjectsComposite, IContainer mergedModelComposite, ICpiObjects cpiObjects)
    {
      if (cpiObjectsComposite.IsComposite)
      {
        ReplaceComposite(cpiObjectsComposite, mergedModelComposite, cpiObjects);
      }
    }

    private void RemoveObject3DStructure(Object3D obj3D, IContainer cpiObjectsContainer, ICpiObjects cpiObjects, IContainer mergedModelContainer)
    {
      if (mergedModelContainer != null)
      {
        // The object is detached from its own parent only when a merged container is given. It is
        // always removed from the model part container.
        obj3D.Parent.RemoveGeometryObject(obj3D);
      }

      // remove the Object3D from its container
      cpiObjectsContainer.RemoveGeometryObject(obj3D);

      // disconnect the model parts from the visualization object
      if (mergedModelContainer != null)
      {
        UnRegisterCpiObject(obj3D);
      }

      if (mergedModelContainer != null)
      {
        RemoveFromBuildingModel(_mergedModel, obj3D, false);
      }

      if (mergedModelContainer != null)
      {
        RemoveObjectFromSets(obj3D);
      }
    }

    private void ReplaceComposite(Container modelPartContainerToBeRemoved, IContainer mergedModelContainerToBeRemoved, ICpiObjects cpiObjects)
    {
      // The child lists are copied because removing items changes the lists being enumerated.
      List<IObject3D> composite3Ds = new List<IObject3D>(modelPartContainerToBeRemoved.Objects3D);
      foreach (Object3D composite3D in composite3Ds)
      {
        RemoveCpiObject(composite3D, modelPartContainerToBeRemoved, cpiObjects);
      }

      // collect all objects and removes it from its containers
      List<IContainer> composites = new List<IContainer>(modelPartContainerToBeRemoved.Containers);
      foreach (Container cont in composites)
      {
        IContainer mpCont = null;
        if (mergedModelContainerToBeRemoved != null)
        {
          // The matching merged-model child is found by ID so that both trees are walked in
          // parallel.
          mpCont = mergedModelContainerToBeRemoved.Containers.FirstOrDefault(container => container.ID == cont.ID);
        }

        // recursive call to all sub containers
        ReplaceComposite(cont, mpCont, cpiObjects);
      }

      // remove Container from its container
      if (mergedModelContainerToBeRemoved != null && mergedModelContainerToBeRemoved != modelPartContainerToBeRemoved)
      {
        mergedModelContainerToBeRemoved.Parent.RemoveContainer(mergedModelContainerToBeRemoved);
      }

      modelPartContainerToBeRemoved.Parent.RemoveContainer(modelPartContainerToBeRemoved);

      // disconnect the model parts from the visualization object
      if (mergedModelContainerToBeRemoved != null)
      {
        UnRegisterCpiObject(modelPartContainerToBeRemoved);
      }

      if (mergedModelContainerToBeRemoved != null)
      {
        RemoveFromBuildingModel(MergedModel as CpiObjects, modelPartContainerToBeRemoved, false);
      }

      if (mergedModelContainerToBeRemoved != null)
      {
        RemoveObjectFromSets(modelPartContainerToBeRemoved);
      }
    }

    /// <summary>
    /// Removes an object from the Project
    /// </summary>
    /// <param name="obj3D">the object being removed</param>
    /// <param name="cpiObjectsContainer">container containing the object</param>
    /// <returns>the ids of the removed objects</returns>
    public List<string> RemoveCpiObject(Object3D obj3D, IContainer cpiObjectsContainer, ICpiObjects cpiObjects)
    {
      List<string> removedIds = new List<string>();

      // Properties are removed first, along with any properties in other objects that reference
      // this ID, while the object and its section are still reachable.
      RemoveProperties(obj3D.ID, cpiObjects.ObjectSection.PropertySection);
      RemovePropertiesByRefIdValue(obj3D.ID, cpiObjects.ObjectSection.PropertySection);

      // remove the Object3D from its container
      obj3D.Parent.RemoveGeometryObject(obj3D);

      cpiObjectsContainer.RemoveGeometryObject(obj3D);

      // disconnect the model parts from the visualization object
      UnRegisterCpiObject(obj3D);

      RemoveFromBuildingModel(_mergedModel, obj3D);
      RemoveObjectFromSets(obj3D);

      // remove object from old clash topologies
      foreach (CpiObjects cpiObjectsOfMp in CoreModelModelPart.Values)
      {
        cpiObjectsOfMp.TopologySection.RemoveObjectReferences(obj3D.ID);
      }

      removedIds.Add(obj3D.ID);
      return removedIds;
    }

    /// <summary>
    /// Removes an generic object from the Project
    /// </summary>
    /// <param name="genObj">the generic object being removed</param>
    /// <param name="cpiObjectsContainer">container containing the object</param>
    /// <returns>the ids of the removed objects</returns>
    public List<string> RemoveCpiObject(GenericObject genObj, IContainer cpiObjectsContainer, ICpiObjects cpiObjects)
    {
      List<string> removedIds = new List<string>();

      RemoveProperties(genObj.ID, cpiObjects.ObjectSection.PropertySection);
      RemovePropertiesByRefIdValue(genObj.ID, cpiObjects.ObjectSection.PropertySection);

      // remove the generic object from its container
      genObj.Parent.RemoveGeometryObject(genObj);

      cpiObjectsContainer.RemoveGeometryObject(genObj);

      // disconnect the model parts from the visualization object
      UnRegisterCpiObject(genObj);

      RemoveFromBuildingModel(_mergedModel, genObj);
      RemoveObjectFromSets(genObj);

      removedIds.Add(genObj.ID);
      return removedIds;
    }

    /// <summary>
    /// Removes a composite from the project.
    /// </summary>
    /// <param name="cpiObjectsComposite"> the composite, which might be part of the model</param>
    /// <param name="mergedModelComposite"> the composite retrieved from cpimodel, when the composite was not a member of the model, it as just added to cpimodel</param>
    /// <param name="cpiObjects"></param>
    /// <returns></returns>
    public List<string> RemoveCpiObject(Container cpiObjectsComposite, IContainer mergedModelComposite, ICpiObjects cpiObjects)
    {
      List<string> removedIds = new List<string>();

      // Non-composite containers are ignored and return an empty list.
      if (cpiObjectsComposite.IsComposite)
      {
        removedIds = RemoveContainer(cpiObjectsComposite, mergedModelComposite, cpiObjects);
      }

      return removedIds;
    }

    private List<string> RemoveContainer(Container modelPartContainerToBeRemoved, IContainer mergedModelContainerToBeRemoved, ICpiObjects cpiObjects)
    {
      List<string> removedIds = new List<string>();

      List<IObject3D> composite3Ds = new List<IObject3D>(modelPartContainerToBeRemoved.Objects3D);
      foreach (Object3D composite3D in composite3Ds)
      {
        RemoveCpiObject(composite3D, modelPartContainerToBeRemoved, cpiObjects);
        // The IDs of direct children are added twice, once here and once inside the list that
        // RemoveCpiObject returns, which is discarded.
        removedIds.Add(composite3D.ID);
      }

      // collect all objects and removes it from its containers
      List<IContainer> composites = new List<IContainer>(modelPartContainerToBeRemoved.Containers);
      foreach (Container cont in composites)
      {
        IContainer mpCont = null;
        if (mergedModelContainerToBeRemoved != null)
        {
          mpCont = mergedModelContainerToBeRemoved.Containers.FirstOrDefault(container => container.ID == cont.ID);
        }

        // recursive call to all sub containers
        removedIds.AddRange(RemoveContainer(cont, mpCont, cpiObjects));
      }

      RemoveProperties(modelPartContainerToBeRemoved.ID, cpiObjects.ObjectSection.PropertySection);
      RemovePropertiesByRefIdValue(modelPartContainerToBeRemoved.ID, cpiObjects.ObjectSection.PropertySection);

      if (mergedModelContainerToBeRemoved != null && mergedModelContainerToBeRemoved != modelPartContainerToBeRemoved)
      {
        mergedModelContainerToBeRemoved.Parent.RemoveContainer(mergedModelContainerToBeRemoved);
      }

      modelPartContainerToBeRemoved.Parent.RemoveContainer(modelPartContainerToBeRemoved);

      // disconnect the model parts from the visualization object
      UnRegisterCpiObject(modelPartContainerToBeRemoved);

      RemoveFromBuildingModel(MergedModel as CpiObjects, modelPartContainerToBeRemoved);
      RemoveObjectFromSets(modelPartContainerToBeRemoved);

      // remove object from old clash topologies
      if (modelPartContainerToBeRemoved.IsComposite)
      {
        foreach (CpiObjects cpiObjectsOfMp in CoreModelModelPart.Values)
        {
          cpiObjectsOfMp.TopologySection.RemoveObjectReferences(modelPartContainerToBeRemoved.ID);
        }
      }

      removedIds.Add(modelPartContainerToBeRemoved.ID);
      return removedIds;
    }

    public void RemoveDeletedCpiObjects(IContainer container, ICpiObjects modelPart, List<string> removedIds)
    {
      Container cont = container as Container;

      // A deleted container takes its whole subtree with it. This is passed through
      // RemoveCpiObject, which ignores non-composite containers.
      if (cont.Deleted)
      {
        removedIds.AddRange(RemoveCpiObject(cont, cont, modelPart));
      }
      else
      {
        // Since RemoveCpiObjectsmodifies we need to operate over a copy
        foreach (IObject3D iObj in cont.Objects3D.ToList())
        {
          Object3D obj = iObj as Object3D;
          if (obj != null)
          {
            if (obj.Deleted)
            {
              removedIds.AddRange(RemoveCpiObject(obj, cont, modelPart));
            }
          }
        }

        // Since RemoveCpiObjectsmodifies we need to operate over a copy
        foreach (IGenericObject iGenObj in cont.GenericObjects.ToList())
        {
          GenericObject genObj = iGenObj as GenericObject;
          if (genObj != null)
          {
            if (genObj.Deleted)
            {
              removedIds.AddRange(RemoveCpiObject(genObj, cont, modelPart));
            }
          }
        }

        // Since RemoveCpiObjectsmodifies we need to operate over a copy
        foreach (IContainer childCont in cont.Containers.ToList())
        {
          RemoveDeletedCpiObjects(childCont, modelPart, removedIds);
        }

        // A container left empty after the cleanup is removed as well, which again takes effect
        // only for composites.
        if (cont.IsEmpty())
        {
          removedIds.AddRange(RemoveCpiObject(cont, cont, modelPart));
        }
      }
    }

    /// <summary>
    /// This method removes all CpiObjects with attribute Deleted==true in order to shrink the model as small as possible
    /// </summary>
    public List<string> RemoveDeletedCpiObjects()
    {
      List<string> removedIds = new List<string>();

      // First, we remove all subtrees with containers with attribute Deleted = true
      foreach (var kvp in CoreModelModelPart)
      {
        CpiObjects cpiObjects = kvp.Value;
        IEnumerable<IRootContainer> iRoots = cpiObjects.ObjectSection.RootContainers;
        foreach (IRootContainer iRoot in iRoots)
        {
          // Since RemoveDeletedCpiObjects modifies we need to operate over a copy
          foreach (IContainer cont in iRoot.Containers.ToList())
          {
            RemoveDeletedCpiObjects(cont, cpiObjects, removedIds);
          }
        }
      }

      if (MergedModel != null)
      {
        IEnumerable<IRootContainer> iRoots = MergedModel.ObjectSection.RootContainers;
        foreach (IRootContainer iRoot in iRoots)
        {
          // Since RemoveDeletedCpiObjects modifies we need to operate over a copy
          foreach (IContainer cont in iRoot.Containers.ToList())
          {
            RemoveDeletedCpiObjects(cont, MergedModel, removedIds);
          }
        }
      }

      return removedIds;
    }

    #region CpiSets
    #region object set
    public Set CreateObjectSet(string contentType, IEnumerable<CpiObject> objects, ICpiSetSection setSection)
    {
      return CreateObjectSet(this, contentType, objects, setSection);
    }

    public static ObjectSet CreateObjectSet(Project project, string contentType, IEnumerable<CpiObject> objects, ICpiSetSection setSection)
    {
      // An empty sequence gives no set, but null creates an empty one.
      if (objects != null && objects.Count() == 0)
      {
        return null;
      }

      ObjectSet objSet = new ObjectSet(QuariNex.Components.Util.Common.CreateID(), string.Empty);

      if (project != null)
      {
        // Keys are drawn until the formatted name matches no registered set. Without a project the
        // name stays empty.
        while (objSet.Name == string.Empty)
        {
          objSet.Name = string.Format(Localization.Properties.Resources.Components_TXT_NewObjectSet, project.KeyManagerCpiSet.CreateKey());
          foreach (Set set in project.CoreModelCpiSet.Values)
          {
            if (set.Name == objSet.Name)
            {
              objSet.Name = string.Empty;
              break;
            }
          }
        }
      }

      objSet.ContentType = contentType;
      if (objects != null)
      {
        objSet.AddObjectsToSet(objects);
      }

      if (project != null)
      {
        project.RegisterCpiSet(objSet);
      }
      
      if (setSection != null)
      {
        setSection.AddSet(objSet);
      }
      return objSet;
    }

    public ObjectSet CreateObjectSet(string contentType, ICpiSetSection setSection)
    {
      return CreateObjectSet(this, contentType, null, setSection);
    }
    #endregion

    #region smart set
    public SmartSet CreateSmartSet(string contentType, ICpiSetSection setSection)
    {
      return CreateSmartSet(this, string.Empty, contentType, setSection);
    }

    public SmartSet CreateSmartSet(string rule, string contentType, ICpiSetSection setSection)
    {
      return CreateSmartSet(this, rule, contentType, setSection);
    }

    public static SmartSet CreateSmartSet(Project project, string rule, string contentType, ICpiSetSection setSection)
    {
      SmartSet newSmartSet = new SmartSet(QuariNex.Components.Util.Common.CreateID(), string.Empty);

      if (project != null)
      {
        // The same unique naming is used as for object sets, with its own resource text.
        while (newSmartSet.Name == string.Empty)
        {
          newSmartSet.Name = string.Format(Localization.Properties.Resources.Components_TXT_NewSmartSet, project.KeyManagerCpiSet.CreateKey());
          foreach (Set set in project.CoreModelCpiSet.Values)
          {
            if (set.Name == newSmartSet.Name)
            {
              newSmartSet.Name = string.Empty;
              break;
            }
          }
        }
      }

      newSmartSet.ContentType = contentType;
      newSmartSet.Rule = rule;

      if (project != null)
      {
        project.RegisterCpiSet(newSmartSet);
      }
      
      if (setSection != null)
      {
        setSection.AddSet(newSmartSet);
      }
      return newSmartSet;
    }
    #endregion

    public bool AddObjectsToSet(ObjectSet set, IEnumerable<CpiObject> objects)
    {
      // An empty list counts as success without touching the set.
      if (objects.Count() == 0)
      {
        return true;
      }
      return set.AddObjectsToSet(objects);
    }

    /// <summary>
    /// Removes all objects to an object set
    /// </summary>
    public bool RemoveObjectsFromSet(ObjectSet set, IEnumerable<CpiObject> objects)
    {
      foreach (CpiObject obj in objects)
      {
        set.RemoveElement(obj);
      }
      return true;
    }

    /// <summary>
    /// Removes all objects of an Object set
    /// </summary>
    public bool RemoveAllObjectsFromSet(ObjectSet set)
    {
      set.Clear();
      return true;
    }

    /// <summary>
    /// Removes an object from all sets
    /// </summary>
    /// <param name="obj">object being removed</param>
    /// <returns>true if removal is successfull</returns>
    public bool RemoveObjectFromSets(CpiObject obj)
    {
      if (obj == null)
      {
        return true;
      }

      IEnumerable<Set> parentSets = FindParentSets(obj);
      foreach (Set s in parentSets)
      {
        ObjectSet objSet = s as ObjectSet;
        if (objSet != null)
        {
          objSet.RemoveElement(obj);
        }
      }
      return true;
    }

    /// <summary>
    /// Removes a list of sets from the set section
    /// </summary>
    /// <param name="sets">sets to be removed</param>
    public void RemoveSets(List<Set> sets, ICpiSetSection setSection)
    {
      foreach (Set set in sets)
      {
        RemoveSet(set, setSection);
      }
    }

    /// <summary>
    /// Removes a set from the set section
    /// </summary>
    /// <param name="set">the set to be removed</param>
    public void RemoveSet(Set set, ICpiSetSection setSection)
    {
      if (setSection != null)
      {
        setSection.RemoveSet(set);
      }
      UnRegisterCpiSet(set);
      // The set's own properties are unregistered with it, since they are stored under the set ID.
      UnRegisterCpiProperties(set.ID);
    }

    public IEnumerable<Set> FindParentSets(CpiObject obj)
    {
      List<Set> parentSets = new List<Set>();
      foreach (Set set in _coreModelSet.Values)
      {
        ObjectSet objSet = set as ObjectSet;
        if (objSet != null)
        {
          if (objSet.FindElement(obj.ID) != null)
          {
            parentSets.Add(set);
          }
        }
      }
      return parentSets;
    }

    public IEnumerable<Set> FindParentSets(IEnumerable<CpiObject> objList)
    {
      List<Set> parentSets = new List<Set>();
      foreach (CpiObject obj in objList)
      {
        foreach (Set set in _coreModelSet.Values)
        {
          ObjectSet objSet = set as ObjectSet;
          if (objSet != null)
          {
            if (objSet.FindElement(obj.ID) != null)
            {
              parentSets.Add(set);
            }
          }
        }
      }
      return parentSets;
    }
    #endregion CpiSets

    /// <summary>
    /// Creates a default material of a given type and adds it onto the given material section
    /// </summary>
    /// <param name="matType">material type</param>
    /// <param name="matSection">the material section where the material should be added</param>
    /// <returns>the material of the desired type</returns>
    public Material CreateDefaultMaterial(EMaterialType matType, ICpiMaterialSection matSection)
    {
      Material mat = Geometry3D.Common.AddDefaultMaterialToMaterialSection(matSection, matType);
      // A material created in a model part's section is mirrored into the merged model unless that
      // model already has one with the same ID.
      if ((mat != null) && (MergedModel != null) && (MergedModel.ObjectSection.MaterialSection != matSection))
      {
        Material mat_check = MergedModel.ObjectSection.MaterialSection.FindMaterial(mat.ID) as Material;
        if (mat_check == null)
        {
          MergedModel.ObjectSection.MaterialSection.AddMaterial(mat);
        }
      }
      return mat;
    }

    public Material CreateMaterialFromColor(string colorAsHexString, ICpiMaterialSection matSection)
    {
      // Same mirroring rule as CreateDefaultMaterial, applied to a material built from the color
      // string.
      Material mat = Geometry3D.Common.AddMaterialToMaterialSection(matSection, colorAsHexString);
      if ((mat != null) && (MergedModel != null) && (MergedModel.ObjectSection.MaterialSection != matSection))
      {
        Material mat_check = MergedModel.ObjectSection.MaterialSection.FindMaterial(mat.ID) as Material;
        if (mat_check == null)
        {
          MergedModel.ObjectSection.MaterialSection.AddMaterial(mat);
        }
      }
      return mat;
    }
    #endregion
    #endregion
    #endregion Update Model
  }
}
