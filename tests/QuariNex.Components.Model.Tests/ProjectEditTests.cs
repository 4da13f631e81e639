/*
 * Tests for editing a loaded project: adding, replacing and removing 3D objects, and creating
 * materials. Each test reads the two-part fixture and takes the walls part from CoreModelModelPart
 * by its lower-cased full path. It checks that edits made through Project show up both in the
 * part's containers and in the project lookups FindObject, FindProperty and FindSet. The material
 * test checks that a default or colour material created in a part's section also appears in the
 * merged model's section, unless one with that ID is already there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using Xunit;
using Container = QuariNex.Components.Model.Geometry3D.Container;

namespace QuariNex.Components.Model.Tests
{
    public class ProjectEditTests
    {
        [Fact]
        public void ObjectsAreAddedReplacedAndRemoved()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            // Parts are keyed by their full path in lower case, so the key is built the same way
            // here.
            CpiObjects walls = project.CoreModelModelPart[Path.Combine(folder, "walls.cpixml").ToLower()];
            // the merged model shares the parts' containers
            Container container = (Container)project.FindObject("c-walls");

            Object3D added = TestModels.Cube("wall-3", 40, 0, 0, 10);
            project.AddObject3D(added, container, container);
            Assert.Same(added, project.FindObject("wall-3"));
            Assert.Equal(3, container.Objects3D.Count());
            Object3D unregistered = TestModels.Cube("wall-4", 60, 0, 0, 10);
            // With a null last argument the cube is placed in the container but not registered, so
            // FindObject cannot find it.
            project.AddObject3D(unregistered, container, null);
            Assert.Null(project.FindObject("wall-4"));
            Assert.Contains(unregistered, container.Objects3D);

            Container composite = new Container("comp-1", "Composite");
            composite.IsComposite = true;
            composite.AddObject3D(TestModels.Cube("piece-1", 40, 0, 0, 5));
            // The replaced cube leaves both the container and the lookup, while the composite and
            // its child piece-1 are registered and the composite is parented to the container.
            project.ReplaceObject3DByComposite(added, container, walls, composite, container);
            Assert.Null(project.FindObject("wall-3"));
            Assert.DoesNotContain(added, container.Objects3D);
            Assert.Same(composite, project.FindObject("comp-1"));
            Assert.NotNull(project.FindObject("piece-1"));
            Assert.Same(container, composite.Parent);

            Object3D back = TestModels.Cube("wall-5", 40, 0, 0, 10);
            // Replacing the composite by a single cube unregisters the composite together with its
            // child piece-1.
            project.ReplaceCompositeByObject3D(composite, composite, walls, back, container, container);
            Assert.Null(project.FindObject("comp-1"));
            Assert.Null(project.FindObject("piece-1"));
            Assert.DoesNotContain(composite, container.Containers);
            Assert.Same(back, project.FindObject("wall-5"));

            // removing takes the object's properties and set memberships with it
            Assert.Equal(new[] { "wall-2" }, project.RemoveCpiObject((Object3D)project.FindObject("wall-2"), container, walls));
            Assert.Null(project.FindObject("wall-2"));
            Assert.Null(project.FindProperty("wall-2", "Material"));
            Assert.Null(walls.ObjectSection.PropertySection.FindProperty("wall-2", "Material"));
            Assert.DoesNotContain("wall-2", ((ObjectSet)project.FindSet("set-walls")).ElementList.Select(o => o.ID));

            ((Object3D)project.FindObject("wall-1")).Deleted = true;
            // Only objects flagged Deleted are removed, and their IDs are returned; slab-1 in the
            // other part stays.
            Assert.Equal(new[] { "wall-1" }, project.RemoveDeletedCpiObjects());
            Assert.Null(project.FindObject("wall-1"));
            Assert.NotNull(project.FindObject("slab-1"));
            // The container still holds the unregistered wall-4 and the wall-5 that replaced the
            // composite.
            Assert.Equal(new[] { "wall-4", "wall-5" }, container.Objects3D.Select(o => o.ID).OrderBy(id => id));
        }

        [Fact]
        public void MaterialsMadeInAPartAreMirroredIntoTheMergedModel()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            ICpiMaterialSection partSection = project.CoreModelModelPart[Path.Combine(folder, "walls.cpixml").ToLower()].ObjectSection.MaterialSection;
            ICpiMaterialSection mergedSection = project.MergedModel.ObjectSection.MaterialSection;

            Material negative = project.CreateDefaultMaterial(EMaterialType.Negative, partSection);
            // A default material gets a fixed ID built from its type, here
            // default-cpimat-negative.
            Assert.Same(negative, partSection.FindMaterial("default-cpimat-negative"));
            Assert.Same(negative, mergedSection.FindMaterial("default-cpimat-negative"));
            // A second request for the same default material returns the existing instance.
            Assert.Same(negative, project.CreateDefaultMaterial(EMaterialType.Negative, partSection));

            Material red = project.CreateMaterialFromColor("FFFF0000", partSection);
            Assert.Same(red, mergedSection.FindMaterial("cpiMat-FFFF0000"));
            // The material ID is cpiMat- followed by the colour text, and the test expects zero
            // transparency for this colour.
            Assert.Equal(0f, red.Transparency);

            // one already in the merged model is kept
            Material own = project.CreateDefaultMaterial(EMaterialType.Space, mergedSection);
            ICpiMaterialSection slabSection = project.CoreModelModelPart[Path.Combine(folder, "slabs.cpixml").ToLower()].ObjectSection.MaterialSection;
            // Creating the same default in another part gives a new instance, but the merged
            // section keeps the one it already had.
            Material other = project.CreateDefaultMaterial(EMaterialType.Space, slabSection);
            Assert.NotSame(own, other);
            Assert.Same(own, mergedSection.FindMaterial("default-cpimat-space"));
        }
    }
}
