/*
 * Tests that reading a folder of .cpixml parts builds a building structure, that the structure
 * follows objects added and removed through the project, and that it is written and read back.
 * Most tests start from TestModels.TwoPartFolder, whose container c-walls holds wall-1 and wall-2
 * and whose container c-slabs holds slab-1. Results are checked by looking up the item of a
 * container and comparing its sorted object IDs. Append mode needs project flags set before the
 * read, so it has its own reader helper.
 */
using System;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.BuildingStructure;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.Ui;
using Xunit;
using Container = QuariNex.Components.Model.Geometry3D.Container;

namespace QuariNex.Components.Model.Tests
{
    public class BuildingStructureTests
    {
        /// <summary>
        /// Single throws when no item, or more than one, carries the container ID, so every lookup
        /// also asserts that the item is unique.
        /// </summary>
        private static BsItem Item(Project project, string containerId)
        {
            return project.CoreModelBuildingModel.Values.Single(i => i.ContainerID == containerId);
        }

        private static string[] Ids(BsItem item)
        {
            // Sorting makes the comparisons independent of the order in which an item keeps its
            // objects.
            return item.ObjectList.Select(o => o.ID).OrderBy(id => id).ToArray();
        }

        [Fact]
        public void ReadingBuildsOneItemPerContainerAndTheHostTree()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);

            Assert.Equal(2, project.CoreModelBuildingModel.Count);
            Assert.Equal("Container walls", Item(project, "c-walls").Name);
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(Item(project, "c-walls")));
            Assert.Equal(new[] { "slab-1" }, Ids(Item(project, "c-slabs")));

            // the host's tree: one UiBsItem per item, its objects filled when the geometry model resets
            GuiModelBsTree tree = project.GuiModelBuildingModel;
            // UpdateAll runs inside a StartModifications/EndModifications pair, and the tree is
            // only queried after the pair closes.
            project.StartModifications();
            project.CoreModelCpiObject.UpdateAll();
            project.EndModifications();
            UiBsItem walls = tree.GuiObjectList.Single(u => u.Element == Item(project, "c-walls"));
            Assert.Equal(2, tree.GuiObjectList.Count);
            // The IDs come from the geometry objects below the UI item, not from the core item, so
            // this checks the tree side separately.
            Assert.Equal(new[] { "wall-1", "wall-2" }, walls.GetAllGeometryObjectsBelow(project.GuiModelCpiObject).Select(g => g.Element.ID).OrderBy(id => id));
        }

        /// <summary>
        /// The three flags are set before ReadProjectFromXml, and SetUpCoreModels runs after the
        /// read with the same folder; this mirrors the plain read with append mode switched on.
        /// </summary>
        private static Project ReadInAppendMode(string folder)
        {
            Project project = new Project("tests");
            project.UseMergedModel = true;
            project.UpdateBuildingModel = true;
            project.BuildingStructureUpdateMode = Project.EBuildingStructureUpdateMode.Append;
            project.ReadProjectFromXml(folder, null, new CpiXmlReader(new CpiModelFactory()));
            project.SetUpCoreModels(folder);
            return project;
        }

        [Fact]
        public void AppendModeGivesEachRootContainerItsOwnItem()
        {
            string folder = TestModels.TwoPartFolder();
            // A third part adds the container c-empty; at first it holds no objects.
            TestModels.Write(TestModels.Part("empty", new DateTime(2024, 3, 1)), folder, "empty.cpixml");
            Project project = ReadInAppendMode(folder);

            // In append mode the container item is not a root: each root has exactly one child,
            // the item of the container.
            BsItem root = project.CoreModelBuildingModel.Values.Single(i => i.Name == "Root walls");
            BsItem child = (BsItem)root.Children.Single();
            Assert.Equal("c-walls", child.ContainerID);
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(child));
            Assert.Contains(project.CoreModelBuildingModel.Values, i => i.Name == "Root slabs");

            // an object in a container that has no item yet gets a new root item, written with the
            // structure; the others stay single
            Container empty = (Container)project.FindObject("c-empty");
            // The same container is passed as both the second and the third argument of
            // AddCpiObject.
            project.AddCpiObject(TestModels.Cube("new-1", 100, 0, 0, 10), empty, empty);
            BsItem annex = project.CoreModelBuildingModel.Values.Single(i => i.Name == "Root empty");
            Assert.Equal(new[] { "new-1" }, Ids((BsItem)annex.Children.Single()));
            // Checks that adding to c-empty did not create a second root for walls.
            Assert.Single(project.CoreModelBuildingModel.Values, i => i.Name == "Root walls");
            annex.Name = "Annex";
            string copy = TestModels.NewFolder();
            // The copy is read back in append mode, so the renamed root has to survive a write and
            // a fresh read.
            project.WriteProjectToXML(copy);
            Assert.Contains(ReadInAppendMode(copy).CoreModelBuildingModel.Values, i => i.Name == "Annex");
        }

        [Fact]
        public void ObjectInAContainerWithoutItemGetsAnItem()
        {
            string folder = TestModels.TwoPartFolder();
            TestModels.Write(TestModels.Part("empty", new DateTime(2024, 3, 1)), folder, "empty.cpixml");
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            Container empty = (Container)project.FindObject("c-empty");
            project.AddCpiObject(TestModels.Cube("new-1", 100, 0, 0, 10), empty, empty);

            // Without append mode the new item is found directly by its container ID, and the
            // walls item keeps its objects.
            Assert.Equal(new[] { "new-1" }, Ids(Item(project, "c-empty")));
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(Item(project, "c-walls")));
        }

        [Fact]
        public void AddedAndRemovedObjectsFollowTheStructure()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            Container walls = (Container)project.FindObject("c-walls");
            project.AddCpiObject(TestModels.Cube("wall-3", 40, 0, 0, 10), walls, walls);
            Assert.Equal(new[] { "wall-1", "wall-2", "wall-3" }, Ids(Item(project, "c-walls")));

            // the last object of an item leaves it without sets
            CpiObjects slabs = project.CoreModelModelPart.Values.Single(p => p.Context.CpiFileName == "slabs.cpixml");
            Object3D slab = (Object3D)project.FindObject("slab-1");
            // The slab is removed with its parent and with the part that owns it, which is looked
            // up by its file name.
            project.RemoveCpiObject(slab, slab.Parent, slabs);
            Assert.Empty(Item(project, "c-slabs").ObjectList);
            // Both lists must be empty: the item loses its last object and also its sets.
            Assert.Empty(Item(project, "c-slabs").BsSets);

            // a set of another kind in the item is passed over
            Item(project, "c-slabs").AddBsSet(new SmartSet("smart-1", "Smart"));
            Container slabsContainer = (Container)project.FindObject("c-slabs");
            project.AddCpiObject(TestModels.Cube("slab-2", 0, 0, 40, 10), slabsContainer, slabsContainer);
            // Only slab-2 is listed because slab-1 was removed above.
            Assert.Equal(new[] { "slab-2" }, Ids(Item(project, "c-slabs")));

            // without UpdateBuildingModel the structure is left alone
            project.UpdateBuildingModel = false;
            // The flag is switched off on the live project, so it only affects additions made from
            // here on; wall-3 stays in the item.
            project.AddCpiObject(TestModels.Cube("wall-4", 60, 0, 0, 10), walls, walls);
            Assert.DoesNotContain("wall-4", Ids(Item(project, "c-walls")));
        }

        [Fact]
        public void WrittenStructureIsReadBackWithItsNames()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            // The structure is built before the rename and the write, and the read-back then finds
            // exactly one part whose key ends in buildingstructure.cpixml.
            project.UpdateBuildingStructure(folder);
            Item(project, "c-slabs").Name = "Level 1";
            string copy = TestModels.NewFolder();
            project.WriteProjectToXML(copy);

            Project read = TestModels.ReadFolder(copy, out reader);
            Assert.Single(read.CoreModelModelPart.Keys, k => k.EndsWith("buildingstructure.cpixml"));
            Assert.Equal("Level 1", Item(read, "c-slabs").Name);
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(Item(read, "c-walls")));
        }
    }
}
