/*
 * Tests for reading CPI XML model parts into a Project, and for the operations built on that read.
 * They write small parts to temporary folders through TestModels and read them as a folder, a file
 * list, an appended map or an update. They check which part paths come back, which objects and
 * properties can then be found, and how progress events, cancellation, merging and property
 * inheritance behave. Part keys and returned paths are full file paths in lower case. Later tests
 * cover indexed access, where properties and geometry are read per object, and the upgrade of
 * legacy warning properties on reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using Xunit;
using Container = QuariNex.Components.Model.Geometry3D.Container;

namespace QuariNex.Components.Model.Tests
{
    public class ProjectReadTests
    {
        /// <summary>
        /// Each call builds a new reader over a new factory, for tests that need a reader not
        /// shared with an earlier read.
        /// </summary>
        private static CpiXmlReaderBase NewReader()
        {
            return new CpiXmlReader(new CpiModelFactory());
        }

        [Fact]
        public void ReadsAFolderOfModelParts()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);

            Assert.Contains(Path.Combine(folder, "walls.cpixml").ToLower(), project.CoreModelModelPart.Keys);
            Assert.Contains(Path.Combine(folder, "slabs.cpixml").ToLower(), project.CoreModelModelPart.Keys);
            Object3D wall = project.CoreModelCpiObject.FindObject("wall-1") as Object3D;
            Assert.NotNull(wall);
            // A cube written by TestModels has eight vertices, so this confirms that geometry was
            // read and not just the object.
            Assert.Equal(8, wall.VerticesCount);
            Assert.NotNull(project.CoreModelCpiObject.FindObject("slab-1"));
            Assert.NotNull(project.MergedModel);
        }

        [Fact]
        public void EmptyPathNullReaderOrFolderWithoutPartsGiveAnEmptyResult()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);

            // an empty path or a null reader returns before the loaded model is touched
            int parts = project.CoreModelModelPart.Count;
            Assert.Empty(project.ReadProjectFromXml("", null, reader));
            Assert.Empty(project.ReadProjectFromXml(folder, null, null));
            // The part count is unchanged, so neither early return cleared or reloaded the parts
            // already read.
            Assert.Equal(parts, project.CoreModelModelPart.Count);
            Assert.NotNull(project.FindObject("wall-1"));

            // This folder holds only a text file and no model part.
            string empty = TestModels.NewFolder();
            File.WriteAllText(Path.Combine(empty, "notes.txt"), "no model here");
            project = new Project("tests");
            project.UseMergedModel = true;
            // Even with merging on, a folder without parts returns an empty set, keeps no parts
            // and builds no merged model.
            Assert.Empty(project.ReadProjectFromXml(empty, null, NewReader()));
            Assert.Empty(project.CoreModelModelPart);
            Assert.Null(project.MergedModel);
        }

        [Fact]
        public void SubfoldersAreReadAndFilesWithoutContextAreLeftOut()
        {
            string folder = TestModels.NewFolder();
            string sub = Path.Combine(folder, "sub");
            Directory.CreateDirectory(sub);
            TestModels.Write(TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-1", 0, 0, 0, 10)), folder, "walls.cpixml");
            string slabs = TestModels.Write(TestModels.Part("slabs", new DateTime(2024, 2, 1), TestModels.Cube("slab-1", 0, 0, 20, 10)), sub, "slabs.cpixml");
            // A file that is not XML sits beside the two valid parts and is expected to be left
            // out, not to fail the read.
            File.WriteAllText(Path.Combine(folder, "broken.cpixml"), "this is not xml");

            Project project = new Project("tests");
            // The subfolder list mixes an existing name, a null entry and a missing folder; the
            // read still succeeds and picks up the part in sub.
            HashSet<string> read = project.ReadProjectFromXml(folder, new[] { "sub", null, "missing" }, NewReader());

            // Two paths come back, walls from the folder itself and slabs from sub; the broken
            // file adds none.
            Assert.Equal(2, read.Count);
            Assert.Contains(slabs.ToLower(), read);
            Assert.NotNull(project.FindObject("slab-1"));
            Assert.NotNull(project.FindObject("wall-1"));
        }

        [Fact]
        public void ReadsAppendsAndUpdatesFromFiles()
        {
            // a path with capitals: parts are keyed lower-cased, files opened as named
            string folder = Path.Combine(TestModels.NewFolder(), "Model");
            Directory.Move(TestModels.TwoPartFolder(), folder);
            string walls = Path.Combine(folder, "walls.cpixml");
            string slabs = Path.Combine(folder, "slabs.cpixml");
            Project project = new Project("tests");
            project.UseMergedModel = true;
            CpiXmlReaderBase reader = NewReader();

            // Only the listed file is read, so slabs-1 is not found afterwards.
            Assert.Equal(new[] { walls.ToLower() }, project.ReadProjectFromFiles(new[] { walls }, null, reader));
            Assert.Null(project.FindObject("slab-1"));

            // the map holds the parts already read, which are not read again, and null for the files to read
            TestModels.Write(TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-9", 0, 0, 0, 10)), folder, "walls.cpixml");
            CpiObjects wallsPart = project.CoreModelModelPart[walls.ToLower()];
            // walls maps to its loaded part and is skipped, so the rewritten file holding wall-9
            // is not read; slabs maps to null and is read.
            project.AppendProjectFromFiles(new Dictionary<string, CpiObjects> { { walls, wallsPart }, { slabs, null } }, reader);
            Assert.Equal(2, project.CoreModelModelPart.Count);
            Assert.NotNull(project.FindObject("wall-1"));
            Assert.Null(project.FindObject("wall-9"));
            Assert.NotNull(project.FindObject("slab-1"));

            // walls rewritten with the same created time is kept, slabs with a newer one is re-read
            TestModels.Write(TestModels.Part("slabs", new DateTime(2024, 3, 1), TestModels.Cube("slab-2", 0, 0, 20, 10)), folder, "slabs.cpixml");
            // The update returns only the paths it actually re-read.
            HashSet<string> read = project.UpdateProjectFromFiles(new[] { walls, slabs }, reader);

            Assert.Equal(new[] { slabs.ToLower() }, read);
            Assert.NotNull(project.FindObject("wall-1"));
            Assert.Null(project.FindObject("wall-9"));
            Assert.NotNull(project.FindObject("slab-2"));
            Assert.Null(project.FindObject("slab-1"));
            // Properties of the kept walls part survive the re-read of slabs.
            Assert.NotNull(project.FindProperty("wall-1", "Material"));

            // a part no longer listed is dropped
            project.UpdateProjectFromFiles(new[] { slabs }, reader);
            Assert.Equal(new[] { slabs.ToLower() }, project.CoreModelModelPart.Keys);
            Assert.Null(project.FindObject("wall-1"));

            Project singleProject = new Project("tests");
            singleProject.KeepModelParts = false;
            // ReadSingleCpiXml returns the part from the rewritten walls file, so its single
            // object is wall-9; KeepModelParts is left as set.
            CpiObjects single = singleProject.ReadSingleCpiXml(walls, reader);
            Assert.Equal("wall-9", single.ObjectSection.GetGeometryObjects().Single().ID);
            Assert.False(singleProject.KeepModelParts);
        }

        [Fact]
        public void UpdateInAppendModeAddsNewerContentToThePartRead()
        {
            string folder = TestModels.TwoPartFolder();
            string walls = Path.Combine(folder, "walls.cpixml");
            Project project = new Project("tests");
            project.UseMergedModel = true;
            CpiXmlReaderBase reader = NewReader();
            project.ReadProjectFromFiles(new[] { walls }, null, reader);
            CpiObjects part = project.CoreModelModelPart[walls.ToLower()];
            TestModels.Write(TestModels.Part("walls", new DateTime(2024, 3, 1), TestModels.Cube("wall-9", 0, 0, 0, 10), TestModels.Cube("wall-1", 0, 0, 0, 20)), folder, "walls.cpixml");

            // In this mode the update merges the newer file into the part object already held,
            // which stays the same instance.
            reader.ReadMode = CpiXmlReaderBase.EReadMode.AppendIfNewerContent;
            project.UpdateProjectFromFiles(new[] { walls }, reader);
            Assert.Same(part, project.CoreModelModelPart[walls.ToLower()]);
            // wall-2 from the first read stays next to the new wall-9 and the rewritten wall-1.
            Assert.Equal(new[] { "wall-1", "wall-2", "wall-9" }, part.ObjectSection.GetGeometryObjects().Select(o => o.ID).OrderBy(id => id));
            Assert.NotNull(project.FindProperty("wall-9", "Material"));
            // the newer mesh of a known object replaces its old one
            Object3D wall = (Object3D)project.FindObject("wall-1");
            // wall-1's mesh now comes from the size-20 cube, giving twelve triangles, eight
            // vertices and a maximum x of 20.
            Assert.Equal(new[] { 12.0, 8, 20 }, new double[] { wall.TrianglesCount, wall.VerticesCount, wall.UpdateBoundingBox().maxX });
        }

        [Fact]
        public void ProgressIsReportedAndReadingCanBeCancelled()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = new Project("tests");
            // a cancel outside a read is ignored, also after an append that had nothing to read
            project.AppendProjectFromFiles(new Dictionary<string, CpiObjects>(), NewReader());
            project.CancelReading();
            List<string> seen = new List<string>();
            // Each progress event is logged as file number, file count and file name, so both
            // order and numbering are checked.
            project.DispatchReadingCpiFilesProcess += args => seen.Add(args.FileNo + "/" + args.MaxFiles + " " + args.CurrentFile);
            // This read runs to the end despite the earlier cancel and reports both files.
            project.ReadProjectFromXml(folder, null, NewReader());
            // newest part first
            Assert.Equal(new[] { "1/2 slabs.cpixml", "2/2 walls.cpixml" }, seen);

            // a cancel inside a read stops it and clears the project
            project.DispatchReadingCpiFilesProcess += args => project.CancelReading();
            // The second handler cancels on the first progress event, so one path is returned and
            // the project is left with no parts and no objects.
            HashSet<string> read = project.ReadProjectFromXml(folder, null, NewReader());
            Assert.Single(read);
            Assert.Empty(project.CoreModelModelPart);
            Assert.Null(project.FindObject("wall-1"));

            Project monitored = new Project("tests");
            // With a progress monitor set, its Progress counts both files and ends on the last
            // file read.
            monitored.ProgressMonitor = new ProgressMonitor();
            monitored.ReadProjectFromXml(folder, null, NewReader());
            Assert.Equal(2, monitored.ProgressMonitor.Progress.TotalFileCount);
            Assert.Equal("walls.cpixml", monitored.ProgressMonitor.Progress.CurrentFile);
            // The monitor does not change the outcome: both parts are still loaded.
            Assert.Equal(2, monitored.CoreModelModelPart.Count);
        }

        [Fact]
        public void MergingPutsTheNewestRecordOfAnIdFirst()
        {
            string folder = TestModels.NewFolder();
            CpiObjects older = TestModels.Part("old", new DateTime(2024, 1, 1), TestModels.Cube("shared", 0, 0, 0, 10), TestModels.Cube("only-old", 20, 0, 0, 10));
            older.ObjectSection.PropertySection.AddProperty(new Property("shared", "Fire", "xs:string", "F30"));
            CpiObjects newer = TestModels.Part("new", new DateTime(2024, 2, 1), TestModels.Cube("shared", 0, 0, 0, 20));
            newer.ObjectSection.PropertySection.AddProperty(new Property("shared", "Fire", "xs:string", "F90"));
            TestModels.Write(older, folder, "old.cpixml");
            TestModels.Write(newer, folder, "new.cpixml");

            Project project = new Project("tests");
            // The handler fails the test if merging runs; with UseMergedModel off, reading must
            // not merge and leaves MergedModel null.
            project.DispatchPostMerging += () => Assert.Fail("merging is off");
            project.ReadProjectFromXml(folder, null, NewReader());
            Assert.Null(project.MergedModel);

            // An explicit merge still works: for the shared ID the newer part's F90 wins over the
            // older F30, and the object found only in the older part keeps its properties.
            project.MergeModelParts();
            Assert.Equal("F90", project.FindProperty("shared", "Fire").Value);
            Assert.NotNull(project.FindProperty("only-old", "Material"));
            // The merged model holds the root containers of both parts, two here.
            Assert.Equal(2, project.MergedModel.ObjectSection.RootContainers.Count());

            int merges = 0;
            Project merging = new Project("tests");
            merging.UseMergedModel = true;
            merging.DispatchPostMerging += () => merges++;
            merging.ReadProjectFromXml(folder, null, NewReader());
            // With merging on, DispatchPostMerging fires twice while reading this two-part folder,
            // and the newer value still wins.
            Assert.Equal(2, merges);
            Assert.Equal("F90", merging.FindProperty("shared", "Fire").Value);
        }
        [Fact]
        public void PropertiesAreInheritedFromContainersAndEdited()
        {
            string folder = TestModels.NewFolder();
            CpiObjects part = TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-1", 0, 0, 0, 10));
            part.ObjectSection.PropertySection.AddProperty(new Property("c-walls", "Fire", "xs:string", "F90"));
            part.ObjectSection.PropertySection.AddProperty(new Property("c-walls", "Material", "xs:string", "Steel"));
            TestModels.Write(part, folder, "walls.cpixml");
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            ICpiObject wall = project.FindObject("wall-1");

            // Without inheritance, and at composite level while c-walls is an ordinary container,
            // the container's Fire property is not found for wall-1.
            Assert.Null(project.FindProperty(wall, "Fire", Project.PropertyInheritance.None));
            Assert.Null(project.FindProperty(wall, "Fire", Project.PropertyInheritance.CompositeLevel));
            Assert.Equal("F90", project.FindProperty(wall, "Fire", Project.PropertyInheritance.ContainerLevel).Value);
            Dictionary<string, object> inherited = project.FindProperties(wall, Project.PropertyInheritance.ContainerLevel).ToDictionary(p => p.Name, p => p.Value);
            // wall-1's own Material value wins over the container's Steel, while Fire comes only
            // from the container.
            Assert.Equal("Concrete", inherited["Material"]);
            Assert.Equal("F90", inherited["Fire"]);
            // Looking up by ID alone gives no inherited properties, only wall-1's own Material.
            Assert.Single(project.FindProperties("wall-1"));

            // inside a composite the composite's properties are inherited at composite level
            ((Container)project.FindObject("c-walls")).IsComposite = true;
            Assert.Equal("F90", project.FindProperty(wall, "Fire", Project.PropertyInheritance.CompositeLevel).Value);

            // Two Material properties exist, one on wall-1 and one on c-walls, and only the
            // container's has the value Steel.
            Assert.Equal(2, project.FindPropertiesByName("Material").Count);
            Assert.Equal("c-walls", project.FindPropertiesByNameAndValue("Material", "Steel").Single().ObjID);

            CpiObjects modelPart = project.CoreModelModelPart.Values.First(mp => mp.ObjectSection.RootContainers.Any());
            project.AddProperty(new Property("wall-1", "Load", "xs:double", 2.5), modelPart.ObjectSection.PropertySection);
            Assert.True(project.IsPropertyAvailable("Load"));
            Assert.NotNull(modelPart.ObjectSection.PropertySection.FindProperty("wall-1", "Load"));
            // Removing the only Load property makes that name unavailable again.
            project.RemoveProperty("wall-1", "Load", modelPart.ObjectSection.PropertySection);
            Assert.False(project.IsPropertyAvailable("Load"));
            Assert.Null(modelPart.ObjectSection.PropertySection.FindProperty("wall-1", "Load"));
            // Removing Fire by name in the part takes the container's property, so even
            // container-level inheritance no longer finds it.
            project.RemovePropertiesByName("Fire", modelPart.ObjectSection.PropertySection);
            Assert.Null(project.FindProperty(wall, "Fire", Project.PropertyInheritance.ContainerLevel));

            // a text property takes no value or a number as text; one made empty is set by Modify
            Assert.Null(new Property("wall-1", "Note", "xs:string", null).Value);
            // A number given for a text property is stored as its text form.
            Assert.Equal("5", new Property("wall-1", "Note", "xs:string", 5, "m").Value);
            Property made = (Property)Property.CreateInstance();
            // Modify sets name, type and value on an instance made by CreateInstance.
            made.Modify("Load", "xs:double", 2.5);
            Assert.Equal(2.5, made.Value);

            // without a merged model nothing is found
            project.UseMergedModel = false;
            // With merging off, the lookups give an empty list, null and false respectively.
            Assert.Empty(project.FindProperties(wall, Project.PropertyInheritance.ContainerLevel));
            Assert.Null(project.FindPropertiesByName("Material"));
            Assert.False(project.IsPropertyAvailable("Material"));
        }

        [Fact]
        public void IndexedAccessReadsPropertiesAndGeometryOfAPart()
        {
            string folder = TestModels.TwoPartFolder();
            string walls = Path.Combine(folder, "walls.cpixml");
            Project project = new Project("tests");
            project.UseMergedModel = true;
            project.IndexedAccess = true;
            CpiXmlReaderBase reader = NewReader();
            // Reading and setting up the core models run twice in a row, and the indexed reads
            // below are expected to work after the repeat.
            for (int i = 0; i < 2; i++)
            {
                project.ReadProjectFromXml(folder, null, reader);
                project.SetUpCoreModels(folder);
            }

            // With IndexedAccess on, single properties, property lists and geometry are read for
            // one object of the walls part by its path.
            Assert.Equal("Concrete", project.ReadCpiProperty("wall-1", "Material", reader, walls).Value);
            Assert.Single(project.ReadCpiProperties("wall-1", reader, walls));
            Object3D lazy = new Object3D("wall-2", "wall-2", QuariNex.Components.Model.CPI.Core.BaseUnit);
            // A bare Object3D gets its mesh filled from the index, again eight vertices.
            Assert.True(project.ReadCpiGeometry(lazy, reader, walls));
            Assert.Equal(8, lazy.VerticesCount);
            // A property name the object lacks gives null.
            Assert.Null(project.ReadCpiProperty("wall-1", "Colour", reader, walls));
            project.IndexedAccess = false;

            // without the index the property is read from the file itself, and the reader reads
            // whole files again afterwards
            Assert.Equal("Concrete", project.ReadCpiProperty("wall-2", "Material", reader, walls).Value);
            // Without the index the single property read still returns the value, while the list
            // and geometry reads give nothing.
            Assert.Empty(project.ReadCpiProperties("wall-2", reader, walls));
            Assert.False(project.ReadCpiGeometry(lazy, reader, walls));
            // A whole-folder read after the indexed reads loads objects as usual.
            project.ReadProjectFromXml(folder, null, reader);
            Assert.NotNull(project.FindObject("slab-1"));
        }

        [Fact]
        public void IndexingStopsWithoutFailingWhenAnEntryCannotBeWritten()
        {
            // the data file is a device that is always full; entries over the stream's buffer fail at once
            string name = "full-" + Guid.NewGuid().ToString("N");
            string dataFile = Path.Combine(Path.GetTempPath(), name + ".icpi");
            // File.CreateSymbolicLink makes the .icpi path a link to the device, so writes through
            // that path fail.
            File.CreateSymbolicLink(dataFile, "/dev/full");
            Object3D big = TestModels.Cube("big", 0, 0, 0, 10);
            // The extra triangles and the long note make the geometry and property entries large.
            for (int i = 0; i < 200; i++)
            {
                big.Add(new Triangle(new Vertex(i, 0, 0), new Vertex(i, 1, 0), new Vertex(i, 0, 1)));
            }
            CpiObjects part = TestModels.Part("big", new DateTime(2024, 1, 1), big);
            part.ObjectSection.PropertySection.AddProperty(new Property("big", "Note", "xs:string", new string('n', 5000)));
            CpiIndexedSerializer serializer = new CpiIndexedSerializer { TemporaryUse = false };

            serializer.CreateIndexedCpiModel(part, name + ".cpixml");
            serializer.RemoveFile(name + ".cpixml");
            // The second run also includes the object data section, so the large entries are
            // written and expected to fail without an exception.
            serializer.Filter.IncludeSection(typeof(ICpiObjectDataSection));
            serializer.CreateIndexedCpiModel(part, name + ".cpixml");
            // The test expects no geometry to be read back for big.
            Assert.False(serializer.ReadCpiGeometry(new Object3D("big", "big", QuariNex.Components.Model.CPI.Core.BaseUnit), name + ".cpixml", NewReader()));
            // Deleting the link leaves the device it points to untouched.
            File.Delete(dataFile);
        }

        [Fact]
        public void LegacyWarningPropertiesAreUpgradedOnReading()
        {
            string folder = TestModels.NewFolder();
            CpiObjects part = TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-1", 0, 0, 0, 10), TestModels.Cube("wall-2", 20, 0, 0, 10));
            part.ObjectSection.PropertySection.AddProperty(new Property("wall-1", "cpiWarning.PropertyName", "xs:string", "Unique: Name"));
            part.ObjectSection.PropertySection.AddProperty(new Property("wall-2", "cpiWarning.PropertyName", "xs:string", "Duplicate (extended): Code"));
            part.ObjectSection.PropertySection.AddProperty(new Property("c-walls", "cpiWarning.PropertyName", "xs:string", "Other"));
            TestModels.Write(part, folder, "walls.cpixml");
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);

            // A legacy value of the form kind, colon, name moves to a property whose name ends
            // with the kind, holding just the name; the extended duplicate kind becomes
            // ExtendedDuplicate.
            Assert.Equal("Name", project.FindProperty("wall-1", "cpiWarning.PropertyName.Unique").Value);
            Assert.Equal("Code", project.FindProperty("wall-2", "cpiWarning.PropertyName.ExtendedDuplicate").Value);
            Assert.Null(project.FindProperty("wall-1", "cpiWarning.PropertyName"));
            // A value without one of these prefixes stays under the old property name.
            Assert.Equal("Other", project.FindProperty("c-walls", "cpiWarning.PropertyName").Value);
        }
    }
}
