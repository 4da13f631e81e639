/*
 * These tests cover sets over a project read from TestModels.TwoPartFolder, where set-walls and
 * the container c-walls both hold wall-1 and wall-2. They create, fill and remove object sets,
 * keep a smart set to its content type, resolve set members from IDs, and compare two projects.
 * New sets go into the set section of the merged model and are found through the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class SetTests
    {
        [Fact]
        public void ObjectSetsAreCreatedFilledFoundAndRemoved()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            ICpiSetSection section = project.MergedModel.ObjectSection.SetSection;
            CpiObject wall = (CpiObject)project.FindObject("wall-1");
            CpiObject slab = (CpiObject)project.FindObject("slab-1");

            // The container c-walls is passed along with wall-1, but the geometryObject content
            // type keeps only the wall.
            ObjectSet first = (ObjectSet)project.CreateObjectSet("geometryObject", new[] { wall, (CpiObject)project.FindObject("c-walls") }, section);
            ObjectSet second = project.CreateObjectSet("geometryObject", section);
            // Each created set gets its own generated name.
            Assert.NotEqual(first.Name, second.Name);
            Assert.Equal(new[] { "wall-1" }, first.ElementIDs);   // a plain container is no geometry object
            Assert.Same(first, project.FindSet(first.ID));
            // An empty object list creates no set and returns null.
            Assert.Null(project.CreateObjectSet("geometryObject", new CpiObject[0], section));

            project.AddObjectsToSet(second, new[] { wall, slab });
            // wall-1 now has three parent sets: set-walls from the file and the two new sets.
            Assert.Equal(new[] { "set-walls", first.ID, second.ID }.OrderBy(s => s), project.FindParentSets(wall).Select(s => s.ID).OrderBy(s => s));
            project.RemoveObjectsFromSet(second, new[] { wall });
            Assert.Equal(new[] { "slab-1" }, second.ElementIDs);

            // Removal takes the sets out of both the project lookup and the section, and drops
            // them from the parents of wall-1.
            project.RemoveSets(new List<Set> { first, second }, section);
            Assert.Null(project.FindSet(second.ID));
            Assert.DoesNotContain(second, section.SetList);
            Assert.Equal(new[] { "set-walls" }, project.FindParentSets(wall).Select(s => s.ID));
        }

        [Fact]
        public void SmartSetKeepsOnlyObjectsOfItsContentType()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            SmartSet smart = project.CreateSmartSet("Material = Concrete", "object3D", project.MergedModel.ObjectSection.SetSection);
            Assert.Same(smart, project.FindSet(smart.ID));
            // A smart set created without a section still gets a name distinct from the first.
            Assert.NotEqual(smart.Name, project.CreateSmartSet("object3D", null).Name);

            // The dictionary keys are arbitrary; only its values are filtered, and c-walls is
            // dropped because it is not an object3D.
            smart.UpdateElementList(smart.Rule, new Dictionary<string, ICpiObject>
            {
                { "a", (CpiObject)project.FindObject("wall-1") }, { "b", (CpiObject)project.FindObject("c-walls") },
            });
            Assert.Equal(new[] { "wall-1" }, smart.ElementIDs);
            // Updating with the current rule clears the update flag, and assigning a new rule sets
            // it again.
            Assert.False(smart.ElementListNeedsUpdate);
            smart.Rule = "Material = Steel";
            Assert.True(smart.ElementListNeedsUpdate);
        }

        [Fact]
        public void SetReferencesAreResolvedAgainstTheProject()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            ObjectSet set = (ObjectSet)project.FindSet("set-walls");
            // Members of a set read from file resolve to the project's own object instances.
            Assert.Equal(new[] { "wall-1", "wall-2" }, set.ElementList.Select(o => o.ID).OrderBy(id => id));
            Assert.Same(project.FindObject("wall-1"), set.FindElement("wall-1"));

            ICpiSetSection section = project.MergedModel.ObjectSection.SetSection;
            ObjectSet byId = project.CreateObjectSet("geometryObject", section);
            byId.AddElementID("slab-1");
            byId.AddElementID("missing");
            project.ResolveReferencesInSets(section);
            Assert.Same(project.FindObject("slab-1"), byId.FindElement("slab-1"));
            // An ID with no object stays listed as unresolved, while slab-1 is resolved to its
            // project instance.
            Assert.Equal(new[] { "missing" }, byId.UnresolvedElementIDs);

            // an ID already loaded stays a single member
            byId.AddElementID("slab-1");
            project.ResolveReferencesInSets(section);
            // Adding slab-1 again leaves one entry, and the IDs keep their first order.
            Assert.Equal(new[] { "slab-1", "missing" }, byId.ElementIDs);

            // reset: loaded elements are looked up again
            set.AddElement(TestModels.Cube("wall-1", 0, 0, 0, 1));
            project.ResolveReferencesInSets(section, true);
            Assert.Same(project.FindObject("wall-1"), set.FindElement("wall-1"));
        }

        [Fact]
        public void ComparerReportsNewDeletedAndChangedElementsAndAttributes()
        {
            string before = TestModels.TwoPartFolder();
            string after = TestModels.NewFolder();
            // The new walls part keeps wall-1 in place, moves wall-2 from x 20 to 25 and adds
            // wall-9; with no slabs part, slab-1 counts as deleted.
            CpiObjects walls = TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-1", 0, 0, 0, 10), TestModels.Cube("wall-2", 25, 0, 0, 10), TestModels.Cube("wall-9", 0, 50, 0, 10));
            walls.ObjectSection.PropertySection.RemoveProperty("wall-1", "Material");
            // Swapping the Material value from Concrete to Steel is expected as an attribute
            // change of wall-1, not an element change.
            walls.ObjectSection.PropertySection.AddProperty(new Property("wall-1", "Material", "xs:string", "Steel"));
            TestModels.Write(walls, after, "walls.cpixml");

            ProjectComparer comparer = new ProjectComparer(TestModels.ReadFolder(before, out CpiXmlReaderBase r1), TestModels.ReadFolder(after, out CpiXmlReaderBase r2), new HashSet<string>());
            Assert.Equal(new[] { "wall-9" }, comparer.NewElements);
            Assert.Contains("slab-1", comparer.DeletedElements);
            Assert.Contains("wall-2", comparer.ChangedElements);   // moved
            // c-walls counts as changed because it now holds three objects instead of two.
            Assert.Contains("c-walls", comparer.ChangedElements);  // one object more
            Assert.DoesNotContain("wall-1", comparer.ChangedElements);
            Assert.Equal(new[] { "Material" }, comparer.ChangedAttributes.Single(a => a.Key == "wall-1").Value);

            // a property filter without "Material" reports no attribute change
            Assert.Empty(new ProjectComparer(TestModels.ReadFolder(before, out r1), TestModels.ReadFolder(after, out r2), new HashSet<string> { "Height" }).ChangedAttributeObjects);
            // With no earlier project, no element is reported as new.
            Assert.Empty(new ProjectComparer(null, TestModels.ReadFolder(after, out r2), new HashSet<string>()).NewElements);
        }
    }
}
