using System;
using System.Collections.Generic;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiModelFactory.
    /// </summary>
    public interface ICpiModelFactory
    {
        /// <summary>CreatePropertyInstance.</summary>
        IProperty CreatePropertyInstance();
        /// <summary>CreateMaterialInstance.</summary>
        IMaterial CreateMaterialInstance(string id, string name);
        /// <summary>CreateRootContainerInstance.</summary>
        IRootContainer CreateRootContainerInstance(string id, string name);
        /// <summary>CreateContainerInstance.</summary>
        IContainer CreateContainerInstance(string id, string name);
        /// <summary>CreateObject2DInstance.</summary>
        IObject2D CreateObject2DInstance(string id, string name, string unit);
        /// <summary>CreateObject3DInstance.</summary>
        IObject3D CreateObject3DInstance(string id, string name, string unit);
        /// <summary>CreateGenericObjectInstance.</summary>
        IGenericObject CreateGenericObjectInstance(string id, string name);
        /// <summary>CreateGeometryDataInstance.</summary>
        ICpiGeometryData CreateGeometryDataInstance();
        /// <summary>CreateVertexInstance.</summary>
        IVertex CreateVertexInstance();
        /// <summary>CreateLineInstance.</summary>
        ILine CreateLineInstance();
        /// <summary>CreateTriangleInstance.</summary>
        ITriangle CreateTriangleInstance();
        /// <summary>CreatePolygonInstance.</summary>
        IPolygon CreatePolygonInstance();
        /// <summary>CreateFaceInstance.</summary>
        IFace CreateFaceInstance();
        /// <summary>CreateSolidInstance.</summary>
        ISolid CreateSolidInstance();
        /// <summary>CreateOOBBxyInstance.</summary>
        IOOBBxy CreateOOBBxyInstance();
        /// <summary>CreateOOBBInstance.</summary>
        IOOBB CreateOOBBInstance();
        /// <summary>CreatePixmapInstance.</summary>
        IPixmap CreatePixmapInstance();
        /// <summary>CreateObjectSetInstance.</summary>
        IObjectSet CreateObjectSetInstance(string id, string name);
        /// <summary>CreateSmartSetInstance.</summary>
        ISmartSet CreateSmartSetInstance(string id, string name);
        /// <summary>CreateContactListInstance.</summary>
        IContactList CreateContactListInstance();
        /// <summary>CreateContactInstance.</summary>
        IContact CreateContactInstance();
        /// <summary>CreateIntersectionListInstance.</summary>
        IIntersectionList CreateIntersectionListInstance();
        /// <summary>CreateIntersectionInstance.</summary>
        IIntersection CreateIntersectionInstance();
        /// <summary>CreateHRefInstance.</summary>
        IHRef CreateHRefInstance(string id);
        /// <summary>CreateHRefRelInstance.</summary>
        IHRefRel CreateHRefRelInstance();
        /// <summary>CreateWbsInstance.</summary>
        IWbs CreateWbsInstance(string id, string name);
        /// <summary>CreateCategoryInstance.</summary>
        ICategory CreateCategoryInstance(string id, string name);
        /// <summary>CreatePositionInstance.</summary>
        IPosition CreatePositionInstance(string id, string name);
        /// <summary>CreatePerformanceFactorInstance.</summary>
        IPerformanceFactor CreatePerformanceFactorInstance(string id, string name);
        /// <summary>CreatePerformanceFactorGroupInstance.</summary>
        IPerformanceFactorGroup CreatePerformanceFactorGroupInstance(string id, string name);
        /// <summary>CreateEffortInstance.</summary>
        IEffort CreateEffortInstance();
        /// <summary>CreateCrewSizeInstance.</summary>
        ICrewSize CreateCrewSizeInstance();
        /// <summary>CreateActivityInstance.</summary>
        IActivity CreateActivityInstance(string id, string name, string wbs);
        /// <summary>CreateScheduleInstance.</summary>
        ISchedule CreateScheduleInstance(string id, string name);
        /// <summary>CreateDateTimeGroupInstance.</summary>
        IDateTimeGroup CreateDateTimeGroupInstance();
        /// <summary>CreateBaseCurrencyInstance.</summary>
        IBaseCurrency CreateBaseCurrencyInstance();
        /// <summary>CreateCurrencyInstance.</summary>
        ICurrency CreateCurrencyInstance();
        /// <summary>CreateUnitInstance.</summary>
        IUnit CreateUnitInstance();
        /// <summary>CreateAct2QtoInstance.</summary>
        IAct2Qto CreateAct2QtoInstance();
        /// <summary>CreateSetRefInstance.</summary>
        ISetRef CreateSetRefInstance();
        /// <summary>CreateClashReportInstance.</summary>
        IClashReport CreateClashReportInstance(string id, string name);
        /// <summary>CreateClashRunInstance.</summary>
        IClashRun CreateClashRunInstance(string id, string name);
        /// <summary>CreateClashStackInstance.</summary>
        IClashStack CreateClashStackInstance();
        /// <summary>CreateClashInstance.</summary>
        IClash CreateClashInstance(string id, string name);
        /// <summary>CreateClashGroupInstance.</summary>
        IClashGroup CreateClashGroupInstance(string id, string name);
        /// <summary>CreateNoteInstance.</summary>
        INote CreateNoteInstance();
        /// <summary>CreateEpsValueInstance.</summary>
        IEpsValue CreateEpsValueInstance();
        /// <summary>CreateViewInstance.</summary>
        IView CreateViewInstance(string id, string name);
        /// <summary>CreateViewContainerInstance.</summary>
        IViewContainer CreateViewContainerInstance(string id, string name);
        /// <summary>CreateVisualisationTypeInstance.</summary>
        IVisualisationType CreateVisualisationTypeInstance();
        /// <summary>CreateVisualisationStateInstance.</summary>
        IVisualisationState CreateVisualisationStateInstance();
        /// <summary>CreateVisualisationOptionsInstance.</summary>
        IVisualisationOptions CreateVisualisationOptionsInstance();
        /// <summary>CreateWindowColorInstance.</summary>
        IWindowColor CreateWindowColorInstance();
        /// <summary>CreateLightInstance.</summary>
        ILight CreateLightInstance();
        /// <summary>CreateColorInstance.</summary>
        IColor CreateColorInstance();
        /// <summary>CreateCameraInstance.</summary>
        ICamera CreateCameraInstance();
        /// <summary>CreateSpotInstance.</summary>
        ISpot CreateSpotInstance();
        /// <summary>CreatePositionalInstance.</summary>
        IPositional CreatePositionalInstance();
        /// <summary>CreateDirectionalInstance.</summary>
        IDirectional CreateDirectionalInstance();
        /// <summary>CreateClpPlaneInstance.</summary>
        IClpPlane CreateClpPlaneInstance();
        /// <summary>CreateQtoItemInstance.</summary>
        IItem CreateQtoItemInstance(string id, string name);
        /// <summary>CreateQtoItemDataInstance.</summary>
        IItemData CreateQtoItemDataInstance();
        /// <summary>CreateQtoInstanceInstance.</summary>
        IQtoInstance CreateQtoInstanceInstance(string id, string name);
        /// <summary>CreateResultInstance.</summary>
        IResult CreateResultInstance();
        /// <summary>CreateFormulaInstance.</summary>
        IFormula CreateFormulaInstance();
        /// <summary>CreateMsgGrpInstance.</summary>
        IMsgGrp CreateMsgGrpInstance(string id, string name);
        /// <summary>CreateMsgLevelInstance.</summary>
        ILevel CreateMsgLevelInstance(string id, string name);
        /// <summary>CreateMsgLevelDefInstance.</summary>
        ILevelDef CreateMsgLevelDefInstance();
        /// <summary>CreateMsgInfoInstance.</summary>
        IMsgInfo CreateMsgInfoInstance();
        /// <summary>CreateMsgSetInstance.</summary>
        IMsgSet CreateMsgSetInstance();
        /// <summary>CreateMsgTxtInstance.</summary>
        IMsgTxt CreateMsgTxtInstance();
        /// <summary>CreateBsTypeInstance.</summary>
        IBsType CreateBsTypeInstance(string id, string name);
        /// <summary>CreateBsItemInstance.</summary>
        IBsItem CreateBsItemInstance(string id, string name);
        /// <summary>CreateWorkingSpaceInstance.</summary>
        IWorkingSpace CreateWorkingSpaceInstance();
    }
}
