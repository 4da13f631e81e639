using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.Ui;
using QuariNex.Components.Model.WorkingSpaces;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class WorkingSpaceTests
    {
        /// <summary>
        /// Returns min and max of x, y and z, rounded to 6 places so that float noise does not
        /// break exact comparisons.
        /// </summary>
        private static double[] Extent(IObject3D obj)
        {
            IVertex[] v = obj.Vertices.ToArray();
            return new[] { v.Min(p => p.X), v.Max(p => p.X), v.Min(p => p.Y), v.Max(p => p.Y), v.Min(p => p.Z), v.Max(p => p.Z) }
                .Select(d => Math.Round(d, 6)).ToArray();
        }

        private static WorkingSpace Around(CpiObject parent, EWorkingSpaceType type)
        {
            // Every margin has a different value so that each one can be told apart in the extent.
            WorkingSpace ws = new WorkingSpace { Parent = parent, Type = type, Right = 1, Left = 2, Back = 3, Front = 4, Top = 5, Bottom = 6 };
            ws.WorkingSpaceObject = new Object3D("ws-1", "ws", Model.CPI.Core.BaseUnit);
            ws.UpdateWorkingSpaceObject();
            return ws;
        }

        [Fact]
        public void BoxAndOutlineGrowAroundTheObject()
        {
            Object3D cube = TestModels.Cube("cube", 0, 0, 0, 10);
            WorkingSpace box = Around(cube, EWorkingSpaceType.BBox);
            Assert.Equal(8, box.WorkingSpaceObject.Vertices.Count());
            // The 0..10 cube grows to x from -Left to 10 + Right, y from -Front to 10 + Back, and
            // z from -Bottom to 10 + Top.
            Assert.Equal(new double[] { -2, 11, -4, 13, -6, 15 }, Extent(box.WorkingSpaceObject));

            // the outline copies the mesh and pushes it out by Right, Back and Top on both sides
            WorkingSpace outline = Around(cube, EWorkingSpaceType.OutLine);
            Assert.Equal(new double[] { -1, 11, -3, 13, -5, 15 }, Extent(outline.WorkingSpaceObject));
            Assert.Equal(new double[] { 0, 10, 0, 10, 0, 10 }, Extent(cube));
            // a vertex straight above the centre is pushed up only; a copy keeps the type
            cube.Add(new Triangle(new Vertex(0, 0, 10), new Vertex(10, 0, 10), new Vertex(5, 5, 10)));
            outline = Around(cube, EWorkingSpaceType.OutLine);
            Assert.Contains(outline.WorkingSpaceObject.Vertices, v => new[] { v.X, v.Y, v.Z }.Select(d => Math.Round(d, 6)).SequenceEqual(new double[] { 5, 5, 15 }));
            Assert.Equal(EWorkingSpaceType.OutLine, outline.CopyDefinition().Type);

            // a new definition is taken over except for its NaN values
            box.UpdateDefinition(new WorkingSpace { Right = 0, Left = double.NaN, Back = 0, Front = 0, Top = 0, Bottom = 0, Type = null }, true);
            // Left was NaN, so it keeps 2; every other margin becomes 0. A null Type keeps BBox.
            Assert.Equal(new double[] { -2, 10, 0, 10, 0, 10 }, Extent(box.WorkingSpaceObject));
            Assert.Equal(EWorkingSpaceType.BBox, box.Type);

            // without a parent nothing is built
            WorkingSpace orphan = new WorkingSpace { WorkingSpaceObject = new Object3D("ws-2", "ws", Model.CPI.Core.BaseUnit) };
            orphan.UpdateWorkingSpaceObject();
            Assert.Empty(orphan.WorkingSpaceObject.Vertices);
        }

        [Fact]
        public void CompositeGetsABoxInItsPartsUnitForEitherType()
        {
            // composite col-1 holds two cubes in m: together x 20..21, y 0..1, z 0..3 m
            Geometry3D.Container col = new Geometry3D.Container("col-1", "Column", Util.EUnit.m) { IsComposite = true };
            foreach (double z in new[] { 0.0, 2 })
            {
                Object3D part = new Object3D("col-1-" + z, "part", Util.EUnit.m);
                part.CopyGeometryFrom(TestModels.Cube("c", 20, 0, z, 1));
                col.AddObject3D(part);
            }
            // a composite has no mesh of its own, so its box stands for its outline; the margins are in cm
            foreach (EWorkingSpaceType type in new[] { EWorkingSpaceType.BBox, EWorkingSpaceType.OutLine })
            {
                // x 20..21 m is 2000..2100 cm, which grows to 1998..2101; y 0..100 grows to
                // -4..103 and z 0..300 to -6..305.
                Assert.Equal(new double[] { 1998, 2101, -4, 103, -6, 305 }, Extent(Around(col, type).WorkingSpaceObject));
            }
        }

        private static void Run(WorkingSpacesModel model, Action start, List<WorkingSpaceProcessArgs.EProcessState> states)
        {
            // The process starts with no synchronization context, so continuations it captures run
            // on the thread pool and do not wait on this thread while it spins.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                start();
                // Gives the process up to 20 s to finish; a timeout fails the test.
                Assert.True(SpinWait.SpinUntil(() => !model.IsWorkingSpacesProcessRunning, 20000));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // The handler adds states under the same lock.
            lock (states)
            {
                // Each run must end in Done, not just stop running.
                Assert.Equal(WorkingSpaceProcessArgs.EProcessState.Done, states.Last());
            }
        }

        /// <summary>A working-spaces model with its model part on the two-part folder, as a host sets it up; states collects the process states.</summary>
        private static WorkingSpacesModel NewModel(out Project project, out List<WorkingSpaceProcessArgs.EProcessState> states)
        {
            string folder = TestModels.TwoPartFolder();
            project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            WorkingSpacesModel model = new WorkingSpacesModel(project);
            model.CreateWorkingSpaceModelPart(null, folder);
            List<WorkingSpaceProcessArgs.EProcessState> seen = new List<WorkingSpaceProcessArgs.EProcessState>();
            // The list is filled under a lock because Run reads it under the same lock.
            model.DispatchWorkingSpaceProcess += a => { lock (seen) { seen.Add(a.State); } };
            states = seen;
            return model;
        }

        [Fact]
        public void WorkingSpacesAreCreatedAppliedShownAndDeleted()
        {
            WorkingSpacesModel model = NewModel(out Project project, out List<WorkingSpaceProcessArgs.EProcessState> states);
            GuiModel<string, CpiObject, GuiElementObject> gui = project.GuiModelCpiObject;
            model.WorkingSpaceDefinition.Top = 1;

            gui.Select(gui.FindGuiElement("wall-1"));
            gui.Select(gui.FindGuiElement("c-walls"));   // a plain container gets none
            Run(model, model.CreateWsFromSelected, states);
            Assert.Equal(WorkingSpaceProcessArgs.EProcessState.Started, states.First());
            Object3D ws = model.CoreWorkingSpaceObjects.Single();
            Assert.Same(ws, model.WsContainer.Objects3D.Single());
            Assert.True(gui.FindGuiElement(ws.ID).IsWorkingSpaceObject);
            // the working space is in m, its margins too: wall-1 is 0..10 cm
            Assert.Equal(new double[] { 0, 0.1, 0, 0.1, 0, 1.1 }, Extent(ws));

            model.HideAllWs();
            Assert.False(gui.FindGuiElement(ws.ID).Visible);
            model.ShowWsOfSelectedObjects();
            Assert.True(gui.FindGuiElement(ws.ID).Visible);

            model.WorkingSpaceDefinition.Top = 2;
            Run(model, () => model.ApplyWsProperties(new[] { ws }), states);
            // The existing object is rebuilt with Top 2, giving 0.1 + 2 = 2.1.
            Assert.Equal(new double[] { 0, 0.1, 0, 0.1, 0, 2.1 }, Extent(ws));

            Run(model, () => model.DeleteWorkingSpaces(new[] { ws }), states);
            Assert.Empty(model.CoreWorkingSpaceObjects);
            // Deleting also removes the object from the project.
            Assert.Null(project.FindObject(ws.ID));
            Assert.Empty(model.WsContainer.Objects3D);
        }

        [Fact]
        public void EveryMarginGrowsTheWorkingSpaceInMetres()
        {
            WorkingSpacesModel model = NewModel(out Project project, out List<WorkingSpaceProcessArgs.EProcessState> states);
            WorkingSpace margins = model.WorkingSpaceDefinition;
            margins.Right = 0.1;
            margins.Left = 0.2;
            margins.Back = 0.3;
            margins.Front = 0.4;
            margins.Top = 0.5;
            margins.Bottom = 0.6;
            Run(model, () => model.CreateWsFromGeometryObjects(new[] { (CpiObject)project.FindObject("slab-1") }), states);
            // slab-1 is the cube 0..10, 0..10, 20..30 cm
            Object3D ws = model.CoreWorkingSpaceObjects.Single();
            // slab-1 is 0..0.1, 0..0.1, 0.2..0.3 m: x -0.2..0.1 + 0.1, y -0.4..0.1 + 0.3, z 0.2 -
            // 0.6..0.3 + 0.5.
            Assert.Equal(new double[] { -0.2, 0.2, -0.4, 0.4, -0.4, 0.8 }, Extent(ws));

            // the outline pushes the mesh out by Right, Back and Top on both sides
            margins.Type = EWorkingSpaceType.OutLine;
            Run(model, () => model.ApplyWsProperties(new[] { ws }), states);
            // x -0.1..0.2, y -0.3..0.4 and z 0.2 - 0.5 = -0.3..0.8.
            Assert.Equal(new double[] { -0.1, 0.2, -0.3, 0.4, -0.3, 0.8 }, Extent(ws));
        }

        [Fact]
        public void GenericObjectsGetNoWorkingSpaceAndStopNoRun()
        {
            WorkingSpacesModel model = NewModel(out Project project, out List<WorkingSpaceProcessArgs.EProcessState> states);
            // The generic object is skipped and wall-1 is still processed, so exactly one working
            // space results.
            Run(model, () => model.CreateWsFromGeometryObjects(new[] { new GenericObject("gen-1", "Generic"), (CpiObject)project.FindObject("wall-1") }), states);
            Assert.Equal("wall-1", model.CoreModelWorkingSpace.Values.Single().ParentID);
        }

        [Fact]
        public void WorkingSpacesAreWrittenAndReadBack()
        {
            WorkingSpacesModel model = NewModel(out Project project, out List<WorkingSpaceProcessArgs.EProcessState> states);
            model.WorkingSpaceDefinition.Type = EWorkingSpaceType.OutLine;
            model.WorkingSpaceDefinition.Top = 0.5;
            model.WorkingSpaceDefinition.RotationZ = 30;
            Run(model, () => model.CreateWsFromGeometryObjects(new[] { "wall-1", "wall-2", "slab-1" }.Select(id => (CpiObject)project.FindObject(id))), states);
            string file = model.ModelPart.Context.CpiFileNameAndPath;
            project.WriteSingleCpiXml(new CpiXmlWriter(), model.ModelPart, file, false);

            string folder = Path.GetDirectoryName(file);
            Project back = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            WorkingSpacesModel backModel = new WorkingSpacesModel(back);
            // Model parts are keyed by the lower-cased file path.
            backModel.SetUpCoreModels(back.CoreModelModelPart[file.ToLower()], false, folder);
            Assert.Equal(3, backModel.CoreModelWorkingSpace.Count);
            // with no part given, the model's own new part is merged
            WorkingSpacesModel fresh = new WorkingSpacesModel(back);
            fresh.SetUpCoreModels(null, true, TestModels.NewFolder());
            Assert.Contains(back.MergedModel.ObjectSection.RootContainers, rc => rc.Containers.Any(c => c.ID == fresh.WsContainer.ID));
            foreach (WorkingSpace ws in model.CoreModelWorkingSpace.Values)
            {
                WorkingSpace read = backModel.CoreModelWorkingSpace.FindObject(ws.WorkingSpaceObjectID);
                // Type, Top, RotationZ and the parent ID survive the round trip, and Parent is
                // bound to the read project's object.
                Assert.Equal(new object[] { ws.ParentID, EWorkingSpaceType.OutLine, 0.5, 30.0 }, new object[] { read.ParentID, read.Type, read.Top, read.RotationZ });
                Assert.Same(back.FindObject(ws.ParentID), read.Parent);
                Assert.Equal(Extent(ws.WorkingSpaceObject), Extent(read.WorkingSpaceObject));
            }
        }
    }
}
