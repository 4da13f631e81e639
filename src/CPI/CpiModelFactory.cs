/*
 * Implements ICpiModelFactory by mapping each interface of the CPI data model to one concrete
 * class from the geometry, topology, QTO, MPM, clash, visualisation, logging and
 * building-structure namespaces. Every method constructs and returns a new object on each call.
 * The factory has no fields, caches nothing and needs no particular call order, so one instance
 * can serve any number of callers. Callers working through ICpiModelFactory get the concrete types
 * without naming them, and ids and names are passed on unchanged.
 */
using System;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Currency;
using QuariNex.Components.Model.Geometry2D;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.MPM;
using QuariNex.Components.Model.Logging;
using QuariNex.Components.Model.PerformanceFactorSection;
using QuariNex.Components.Model.QTO;
using QuariNex.Components.Model.Sim4DSection;
using QuariNex.Components.Model.Topology;
using QuariNex.Components.Model.ClashDetection;
using QuariNex.Components.Model.Visualisation;
using QuariNex.Components.Model.WbsSection;
using QuariNex.Components.Util;
using QuariNex.Components.Model.BuildingStructure;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// @class CpiModelFactory
    /// Factory which is used to create all CPI Data Model objects.
    /// </summary>
    public class CpiModelFactory : ICpiModelFactory
    {
        #region ICpiModelFactory Members

        public IProperty CreatePropertyInstance()
        {
            // Qualified as CPI.Property to name the class in QuariNex.Components.Model.CPI
            // explicitly.
            return new CPI.Property();
        }

        public IMaterial CreateMaterialInstance(string id, string name)
        {
            // The id and name go straight to the constructor; nothing here checks for duplicate
            // ids, so keeping ids unique is up to the caller.
            return new Material(id, name);
        }

        public IRootContainer CreateRootContainerInstance(string id, string name)
        {
            // The root container comes from the CPI namespace, while ordinary containers below are
            // built from the Geometry3D container class.
            return new CPI.RootContainer(id, name);
        }

        public IContainer CreateContainerInstance(string id, string name)
        {
            return new Geometry3D.Container(id, name);
        }

        public IObject2D CreateObject2DInstance(string id, string name, string unit)
        {
            // The unit arrives as text and is converted with Util.Unit.ToUnit before construction;
            // how an unknown or null unit string is handled depends on ToUnit, not on this method.
            return new Object2D(id, name, Util.Unit.ToUnit(unit));
        }

        public IObject3D CreateObject3DInstance(string id, string name, string unit)
        {
            // Converts the unit text exactly as CreateObject2DInstance does, so 2D and 3D objects
            // built from the same unit string get the same unit value.
            return new Object3D(id, name, Util.Unit.ToUnit(unit));
        }

        public IGenericObject CreateGenericObjectInstance(string id, string name)
        {
            return new GenericObject(id, name);
        }

        public ICpiGeometryData CreateGeometryDataInstance()
        {
            return new CpiGeometryData();
        }

        public IVertex CreateVertexInstance()
        {
            // Vertex, Triangle and Polygon are qualified to pick the Geometry3D classes, since
            // Geometry2D is imported as well.
            return new Geometry3D.Vertex();
        }

        public ILine CreateLineInstance()
        {
            return new Line();
        }

        public ITriangle CreateTriangleInstance()
        {
            return new Geometry3D.Triangle();
        }

        public IPolygon CreatePolygonInstance()
        {
            return new QuariNex.Components.Model.Geometry3D.Polygon();
        }

        public IFace CreateFaceInstance()
        {
            return new Face();
        }

        public ISolid CreateSolidInstance()
        {
            return new Solid();
        }

        public IOOBBxy CreateOOBBxyInstance()
        {
            return new OOBBxy();
        }

        public IOOBB CreateOOBBInstance()
        {
            return new OOBB();
        }

        public IPixmap CreatePixmapInstance()
        {
            return new Pixmap();
        }

        public IObjectSet CreateObjectSetInstance(string id, string name)
        {
            return new ObjectSet(id, name);
        }

        public ISmartSet CreateSmartSetInstance(string id, string name)
        {
            return new SmartSet(id, name);
        }

        public IContactList CreateContactListInstance()
        {
            return new ContactList();
        }

        public IContact CreateContactInstance()
        {
            return new Contact();
        }

        public IIntersectionList CreateIntersectionListInstance()
        {
            return new IntersectionList();
        }

        public IIntersection CreateIntersectionInstance()
        {
            // Qualified with the Topology namespace to select that Intersection class.
            return new QuariNex.Components.Model.Topology.Intersection();
        }

        public IHRef CreateHRefInstance(string id)
        {
            // Unlike most named model objects, an HRef takes only an id, and HRefRel below takes
            // no arguments.
            return new HRef(id);
        }

        public IHRefRel CreateHRefRelInstance()
        {
            return new HRefRel();
        }

        public IWbs CreateWbsInstance(string id, string name)
        {
            return new Wbs(id, name);
        }

        public ICategory CreateCategoryInstance(string id, string name)
        {
            return new Category(id, name);
        }

        public IPosition CreatePositionInstance(string id, string name)
        {
            return new Position(id, name);
        }

        public IPerformanceFactor CreatePerformanceFactorInstance(string id, string name)
        {
            return new PerformanceFactor(id, name);
        }

        public IPerformanceFactorGroup CreatePerformanceFactorGroupInstance(string id, string name)
        {
            return new PerformanceFactorGroup(id, name);
        }

        public IEffort CreateEffortInstance()
        {
            return new Effort();
        }

        public ICrewSize CreateCrewSizeInstance()
        {
            return new CrewSize();
        }

        public IActivity CreateActivityInstance(string id, string name, string wbs)
        {
            // The third argument is a WBS reference string handed to MPM.Activity as is; the
            // factory does not check that it names an existing Wbs.
            return new MPM.Activity(id, name, wbs);
        }

        public ISchedule CreateScheduleInstance(string id, string name)
        {
            // ISchedule is implemented by Timeschedule, so the interface and class names differ
            // here.
            return new Timeschedule(id, name);
        }

        public IDateTimeGroup CreateDateTimeGroupInstance()
        {
            return new DateTimeGroup();
        }

        public IBaseCurrency CreateBaseCurrencyInstance()
        {
            return new BaseCurrency();
        }

        public ICurrency CreateCurrencyInstance()
        {
            // Written as Currency.Currency because Currency is both the imported namespace and the
            // class name inside it.
            return new Currency.Currency();
        }

        public IUnit CreateUnitInstance()
        {
            return new Unit();
        }

        public IAct2Qto CreateAct2QtoInstance()
        {
            return new Act2Qto();
        }

        public ISetRef CreateSetRefInstance()
        {
            return new SetRef();
        }


        public IClashReport CreateClashReportInstance(string id, string name)
        {
            // Clash reports, runs and single clashes take an id and a name, while ClashStack is
            // created with no arguments.
            return new ClashReport(id, name);
        }

        public IClashRun CreateClashRunInstance(string id, string name)
        {
            return new ClashRun(id, name);
        }

        public IClashStack CreateClashStackInstance()
        {
            return new ClashStack();
        }

        public IClash CreateClashInstance(string id, string name)
        {
            return new Clash(id, name);
        }

        public IClashGroup CreateClashGroupInstance(String id, String name)
        {
            // Fully qualified to select the ClashDetection group class.
            return new QuariNex.Components.Model.ClashDetection.ClashGroup(id, name);
        }

        public INote CreateNoteInstance()
        {
            return new Note();
        }

        public IEpsValue CreateEpsValueInstance()
        {
            return new EpsValue();
        }

        public IView CreateViewInstance(String id, String name)
        {
            return new View(id, name);
        }

        public IViewContainer CreateViewContainerInstance(String id, String name)
        {
            return new ViewContainer(id, name);
        }

        public IVisualisationType CreateVisualisationTypeInstance()
        {
            // VisualisationType, VisualisationState, WindowColor and Color are written with their
            // full namespace to pick the Visualisation classes.
            return new QuariNex.Components.Model.Visualisation.VisualisationType();
        }

        public IVisualisationState CreateVisualisationStateInstance()
        {
            return new QuariNex.Components.Model.Visualisation.VisualisationState();
        }

        public IVisualisationOptions CreateVisualisationOptionsInstance()
        {
            // Uses the parameterless constructor, so the result starts with the field initialisers
            // of VisualisationOptions: RenderMode Realistic, ShowAxis true, MultiSelection Single
            // and Performance Changable, with Bloom, Shadow and Silhouette false and no
            // WindowColor.
            return new VisualisationOptions();
        }

        public IWindowColor CreateWindowColorInstance()
        {
            return new QuariNex.Components.Model.Visualisation.WindowColor();
        }

        public ILight CreateLightInstance()
        {
            return new Light();
        }

        public IColor CreateColorInstance()
        {
            return new QuariNex.Components.Model.Visualisation.Color();
        }

        public ICamera CreateCameraInstance()
        {
            return new Camera();
        }

        public ISpot CreateSpotInstance()
        {
            return new Spot();
        }

        public IPositional CreatePositionalInstance()
        {
            return new Positional();
        }

        public IDirectional CreateDirectionalInstance()
        {
            return new Directional();
        }

        public IClpPlane CreateClpPlaneInstance()
        {
            return new ClpPlane();
        }

        public IItem CreateQtoItemInstance(String id, String name)
        {
            // The QTO creators carry a Qto prefix in their names, but the classes they build live
            // in QuariNex.Components.Model.QTO; Item is fully qualified there.
            return new QuariNex.Components.Model.QTO.Item(id, name);
        }

        public IItemData CreateQtoItemDataInstance()
        {
            return new ItemData();
        }

        public IQtoInstance CreateQtoInstanceInstance(String id, String name)
        {
            // Named CreateQtoInstanceInstance because the created type itself is QtoInstance.
            return new QtoInstance(id, name);
        }

        public IResult CreateResultInstance()
        {
            return new QuariNex.Components.Model.QTO.Result();
        }

        public IFormula CreateFormulaInstance()
        {
            return new QuariNex.Components.Model.QTO.Formula();
        }

        public IMsgGrp CreateMsgGrpInstance(String id, String name)
        {
            return new QuariNex.Components.Model.Logging.MsgGrp(id, name);
        }

        public ILevel CreateMsgLevelInstance(String id, String name)
        {
            // The message level creators build the Logging Level and LevelDef classes; the group,
            // info, set and text creators around them likewise map to their Logging counterparts.
            return new QuariNex.Components.Model.Logging.Level(id, name);
        }

        public ILevelDef CreateMsgLevelDefInstance()
        {
            return new QuariNex.Components.Model.Logging.LevelDef();
        }

        public IMsgInfo CreateMsgInfoInstance()
        {
            return new QuariNex.Components.Model.Logging.MsgInfo();
        }

        public IMsgSet CreateMsgSetInstance()
        {
            return new QuariNex.Components.Model.Logging.MsgSet();
        }

        public IMsgTxt CreateMsgTxtInstance()
        {
            return new QuariNex.Components.Model.Logging.MsgTxt();
        }

        public IBsType CreateBsTypeInstance(String id, String name)
        {
            // Building-structure types and items are both created from an id and a name.
            return new QuariNex.Components.Model.BuildingStructure.BsType(id, name);
        }

        public IBsItem CreateBsItemInstance(String id, String name)
        {
            return new QuariNex.Components.Model.BuildingStructure.BsItem(id, name);
        }

        public IWorkingSpace CreateWorkingSpaceInstance()
        {
            // WorkingSpace comes from the WorkingSpaces namespace, which is not imported at the
            // top, hence the full name; it takes no arguments.
            return new QuariNex.Components.Model.WorkingSpaces.WorkingSpace();
        }

        #endregion
    }
}
