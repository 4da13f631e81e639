/*
 * Tests for the GUI model that wraps a project's objects, sets and building-structure tree. Each
 * test reads the small two-part fixture through TestModels. It then drives GuiModel selection,
 * visibility and property calls, and checks both the element state and the change batches sent
 * through GuiModelChanged. The batching rules checked are these: a multi-element operation raises
 * one event, a single property change raises one at once, expanding raises none, and turning
 * NotificationsEnabled off sends nothing. Project edits such as removing an object are expected to
 * reach the GUI model as removed items.
 */
using System.Collections.Generic;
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
    public class GuiModelTests
    {
        [Fact]
        public void SelectionAndVisibilityChangesArriveInOneBatch()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            GuiModel<string, CpiObject, GuiElementObject> gui = project.GuiModelCpiObject;
            List<GuiModelChanges<string, GuiElementObject>> batches = new List<GuiModelChanges<string, GuiElementObject>>();
            // The handler stays attached for the whole test, so every later count includes all
            // earlier batches unless the list is cleared.
            gui.GuiModelChanged += (s, c) => batches.Add(c);

            gui.SelectAll();
            Assert.Single(batches);
            // SelectAll is expected to report every element in one batch, so that batch holds one
            // selection item per element in the object list.
            Assert.Equal(gui.GuiObjectList.Count, batches[0].SelectionItems.Count);

            gui.DeselectAll();
            gui.Select(gui.FindGuiElement("wall-1"));
            // DeselectAll and Select above also raise batches; clearing here makes the next count
            // cover ShowOnlySelected alone.
            batches.Clear();
            gui.ShowOnlySelected();
            Assert.Single(batches);
            Assert.Equal(new[] { "wall-1" }, gui.VisibleCoreElements.Select(o => o.ID));
            // With only wall-1 selected, every other element is hidden, so the hidden count is the
            // total minus one.
            Assert.Equal(gui.GuiObjectList.Count - 1, gui.HiddenGuiElements.Count());

            // a single change is sent at once, an expand is never reported, with notifications off nothing is sent
            gui.FindGuiElement("wall-2").Selected = true;
            gui.FindGuiElement("wall-2").Expanded = true;
            // The two batches are the one from ShowOnlySelected and the one from setting Selected;
            // the expand adds none.
            Assert.Equal(2, batches.Count);
            gui.NotificationsEnabled = false;
            gui.ShowAll();
            Assert.Equal(2, batches.Count);
            // Notifications are turned back on so that the removal below is reported in a batch.
            gui.NotificationsEnabled = true;

            // removing an object from the project removes its element
            CpiObjects walls = project.CoreModelModelPart.Values.Single(p => p.Context.CpiFileName == "walls.cpixml");
            Object3D wall = (Object3D)project.FindObject("wall-2");
            project.RemoveCpiObject(wall, wall.Parent, walls);
            Assert.Equal("wall-2", batches.Last().GuiItemsRemoved.Single().Key);
            Assert.Null(gui.FindGuiElement("wall-2"));
        }

        [Fact]
        public void HidingASelectedCompositeHidesItsChildren()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            Container walls = (Container)project.FindObject("c-walls");
            Container composite = new Container("comp-1", "Composite") { IsComposite = true };
            composite.AddObject3D(TestModels.Cube("part-1", 50, 0, 0, 5));
            // The composite is registered under the walls container, so the GUI model then has
            // elements for both comp-1 and its child part-1.
            project.AddCpiObject(composite, walls, walls);
            GuiModel<string, CpiObject, GuiElementObject> gui = project.GuiModelCpiObject;

            gui.Select(gui.FindGuiElement("comp-1"));
            gui.HideSelected();
            Assert.False(gui.FindGuiElement("part-1").Visible);
            // wall-1 lies outside the composite and stays visible, so the hide reaches only the
            // selected composite and its children.
            Assert.True(gui.FindGuiElement("wall-1").Visible);
        }

        [Fact]
        public void PropertyGridElementsShowTheirValues()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            GuiElementObject element = project.GuiModelCpiObject.FindGuiElement("wall-1");
            // No property list has been set on the element yet, so GetProperties returns null.
            Assert.Null(element.GetProperties());
            element.SetObjectProperties(project.FindProperties("wall-1").Select(p => new UiObjectPropertySimple(p.Name) { Value = p.Value }).ToArray());
            // Setting an empty array after the filled one leaves the earlier values readable, as
            // the next assertion expects.
            element.SetObjectProperties(new UiObjectPropertySimple[0]);
            Assert.Equal("Concrete", element.GetProperties()["Material"].GetValue(element));
            element.ClearObjectPropertyList();
            Assert.Null(element.GetObjectProperties());

            UiObject3D row = new UiObject3D { Element = (Object3D)project.FindObject("wall-1") };
            // The map sends the Material property into the Property2 column; a column with no
            // mapped property reads as an empty string.
            row.SetProperties(project.FindProperties("wall-1"), new SortedList<string, string> { { "Material", UiObject3D.PROPERTY_Property2 } });
            Assert.Equal("Concrete", row.Property2);
            Assert.Equal(string.Empty, row.Property1);

            GuiElementSet set = project.GuiModelCpiSet.FindGuiElement("set-walls");
            Assert.Equal("2/2", set.ObjectCount);
            Assert.Null(set.Rule);
            List<GuiModelChanges<string, GuiElementSet>> batches = new List<GuiModelChanges<string, GuiElementSet>>();
            project.GuiModelCpiSet.GuiModelChanged += (s, c) => batches.Add(c);
            // Renaming the GUI element writes through to the underlying set and raises exactly one
            // batch, naming only the Name property.
            set.Name = "Walls";
            Assert.Equal("Walls", project.FindSet("set-walls").Name);
            Assert.Equal(GuiElementSet.PROPERTY_Name, batches.Single().PropertiesChanged.Single().Key);

            GuiElementSet smart = new GuiElementSet(project.CreateSmartSet("object3D", null));
            smart.Rule = "Material = Steel";
            // Giving a rule to a set made by CreateSmartSet marks it as a smart set whose element
            // list needs an update.
            Assert.True(smart.IsSmartSet && smart.ElementListNeedsUpdate);
        }

        [Fact]
        public void ARemovedTreeItemTakesItsChildrenAlongAndComesBack()
        {
            CoreModel<string, BsItem> core = new CoreModel<string, BsItem>();
            BsItem storey = new BsItem("bs-1", "Storey");
            BsItem room = new BsItem("bs-2", "Room");
            storey.AddChild(room);
            core.Add(storey.ID, storey);
            // The tree is built over a core model of building-structure items; the object GUI
            // model passed alongside it is empty.
            GuiModelBsTree tree = new GuiModelBsTree(core, new GuiModel<string, CpiObject, GuiElementObject>(new CoreModel<string, CpiObject>()));
            tree.GuiObjectList.Single().BsItemList.Single().Marked = true;

            core.Remove(storey.ID);
            // Removing the storey from the core model also takes its room, so no element is left
            // marked.
            Assert.Empty(tree.MarkedGuiElements);
            core.Add(storey.ID, storey);
            // Adding the storey back rebuilds its elements, with the same room again the only item
            // under the single root.
            Assert.Equal(room, tree.GuiObjectList.Single().BsItemList.Single().Element);

            // a view bound to the root hears of a new item list
            List<string> changed = new List<string>();
            tree.GuiTreeRoot.Single().PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            tree.GuiTreeRoot.Single().BsItemList = new System.Collections.ObjectModel.ObservableCollection<UiBsItem>();
            Assert.Equal(new[] { UiBsRoot.PROPERTY_BsItemList }, changed);
        }
    }
}
