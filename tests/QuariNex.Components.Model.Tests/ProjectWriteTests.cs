/*
 * These tests write a project of two .cpixml parts back to disk in several ways and read it again,
 * import part files into a folder with rollback on failure, detect a part changed on disk, and
 * claim a shared folder through status files. TestModels.TwoPartFolder writes walls.cpixml
 * (wall-1, wall-2) and slabs.cpixml (slab-1) into a fresh temp folder, and ReadFolder reads a
 * folder into a merged project. A written model counts as equal when ProjectComparer reports
 * nothing new, deleted or changed between the written project and the one read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class ProjectWriteTests
    {
        /// <summary>
        /// The comparer's four lists must be empty, and the helper also checks details the test
        /// relies on. TestModels.Cube gives 36 vertex instances over 12 triangles, so a count of 8
        /// means the corners are shared. Both callers set wall-2 read-only before writing, so the
        /// flag must survive the round trip, and set-walls must keep its two members.
        /// </summary>
        private static void AssertSameModel(Project expected, Project actual)
        {
            // The empty set is the property filter; SetTests shows that a non-empty filter hides
            // changes to properties it does not name.
            ProjectComparer comparer = new ProjectComparer(expected, actual, new HashSet<string>());
            Assert.Empty(comparer.NewElements);
            Assert.Empty(comparer.DeletedElements);
            Assert.Empty(comparer.ChangedElements);
            Assert.Empty(comparer.ChangedAttributeObjects);
            Assert.Equal(8, ((Object3D)actual.FindObject("wall-2")).VerticesCount);
            Assert.True(((Object3D)actual.FindObject("wall-2")).IsReadOnly);
            Assert.Equal(2, ((ObjectSet)actual.FindSet("set-walls")).ElementList.Count());
        }

        [Fact]
        public void WrittenProjectReadsBackToAnEqualModel()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            string target = TestModels.NewFolder();
            // A stale walls.cpixml is placed in the target first, so the file list and the
            // comparison below pass only if writing replaces it.
            File.WriteAllText(Path.Combine(target, "walls.cpixml"), "old content");
            // An empty part under the key "unnamed" is added; the expected file list shows it
            // written as newFile-0.cpixml beside the two named parts.
            project.AddCpiObjects("unnamed", new CpiObjects());
            ((Object3D)project.FindObject("wall-2")).IsReadOnly = true;

            // With building-structure writing off, the target must hold exactly the three part
            // files and nothing else.
            project.WritingBuildingStructureEnabled = false;
            project.WriteProjectToXML(target);

            Assert.Equal(new[] { "newFile-0.cpixml", "slabs.cpixml", "walls.cpixml" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(f => f));
            // The out argument replaces reader, and the new reader is the one handed to
            // WriteMergedModel below.
            AssertSameModel(project, TestModels.ReadFolder(target, out reader));

            string merged = Path.Combine(TestModels.NewFolder(), "merged.cpixml");
            project.WriteMergedModel(merged, new CpiContext { CreatedTime = new DateTime(2024, 5, 1) }, reader);
            Project mergedBack = TestModels.ReadFolder(Path.GetDirectoryName(merged), out reader);
            AssertSameModel(project, mergedBack);
            // Part keys are lower-cased full paths, and the context of the merged part is expected
            // to carry the application name given to new Project("tests").
            Assert.Equal("tests", mergedBack.CoreModelModelPart[merged.ToLower()].Context.ApplicationName);

            string single = Path.Combine(TestModels.NewFolder(), "single.cpixml");
            // Only the walls part is written, looked up by its lower-cased source path, to a lone
            // file outside any project folder.
            project.WriteSingleCpiXml(new CpiXmlWriter(), project.CoreModelModelPart[Path.Combine(folder, "walls.cpixml").ToLower()], single, false);
            // The Material property of wall-2 is found in the single file, so properties are
            // written along with one part.
            Assert.NotNull(new Project("tests").ReadSingleCpiXml(single, reader).ObjectSection.PropertySection.FindProperty("wall-2", "Material"));
        }

        [Fact]
        public void MergedModelIsWrittenWithItsProperties()
        {
            Project project = TestModels.ReadFolder(TestModels.TwoPartFolder(), out CpiXmlReaderBase reader);
            string merged = Path.Combine(TestModels.NewFolder(), "merged.cpixml");
            project.WriteMergedModel(merged, new CpiContext(), reader);

            ICpiPropertySection back = new Project("tests").ReadSingleCpiXml(merged, reader).ObjectSection.PropertySection;
            Assert.Equal(new[] { "slab-1", "wall-1", "wall-2" }, back.PropertyList.Select(p => p.ObjID).OrderBy(id => id));
        }

        [Fact]
        public void ImportReplacesTargetsAndRestoresThemOnFailure()
        {
            string source = TestModels.TwoPartFolder();
            string[] files = { Path.Combine(source, "walls.cpixml"), Path.Combine(source, "slabs.cpixml") };
            string target = TestModels.NewFolder();
            string oldWalls = Path.Combine(target, "walls.cpixml");
            File.WriteAllText(oldWalls, "old content");
            Project project = new Project("tests");

            // The missing source adds no entry: the two existing files come back as target paths
            // in source order, and the old walls is overwritten with the source text.
            Assert.Equal(new[] { oldWalls, Path.Combine(target, "slabs.cpixml") }, project.ImportCpiFiles(target, files.Append(Path.Combine(source, "missing.cpixml")), true));
            Assert.Equal(File.ReadAllText(files[0]), File.ReadAllText(oldWalls));
            Assert.Equal(new[] { "slabs.cpixml", "walls.cpixml" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(f => f));

            // slabs cannot be copied onto a folder: walls is put back from the backup
            string failing = TestModels.NewFolder();
            File.WriteAllText(Path.Combine(failing, "walls.cpixml"), "old content");
            Directory.CreateDirectory(Path.Combine(failing, "slabs.cpixml"));
            // Walls is copied first; slabs then fails on the directory of the same name, so the
            // whole import throws.
            Assert.ThrowsAny<Exception>(() => project.ImportCpiFiles(failing, files, true));
            Assert.Equal("old content", File.ReadAllText(Path.Combine(failing, "walls.cpixml")));
            // Only walls remains as a file, so no extra file, such as a backup, is left in the
            // folder.
            Assert.Single(Directory.GetFiles(failing));

            // with delete the sources are moved
            string moved = TestModels.NewFolder();
            // This step runs last because it removes the shared source files that the earlier
            // imports copy from.
            project.ImportCpiFiles(moved, files, true, false);
            Assert.False(File.Exists(files[0]));
            Assert.True(File.Exists(Path.Combine(moved, "walls.cpixml")));
        }

        [Fact]
        public void PartChangedOnDiskIsDetected()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);
            string walls = Path.Combine(folder, "walls.cpixml");
            // Parts are keyed by the lower-cased full path of their file.
            CpiObjects part = project.CoreModelModelPart[walls.ToLower()];

            // A part just read matches its file, so it is not reported as changed.
            Assert.False(Project.IsModifiedByOtherUser(part));
            // Setting the file's write time five minutes ahead must be seen as a change made by
            // someone else.
            File.SetLastWriteTime(walls, DateTime.Now.AddMinutes(5));
            Assert.True(Project.IsModifiedByOtherUser(part));
            File.Delete(walls);
            // A deleted file counts as not modified rather than as changed.
            Assert.False(Project.IsModifiedByOtherUser(part));
        }

        [Fact]
        public void SharedFolderIsClaimedByOneUserAtATime()
        {
            string folder = TestModels.NewFolder();
            CPIStatusFile first = new CPIStatusFile { Folder = folder };
            CPIStatusFile second = new CPIStatusFile { Folder = folder };

            // The folder is new and holds no status file, so reading gives noAccess rather than a
            // free state.
            Assert.Equal(CPIStatusFile.ErrorNo.noAccess, second.ReadStatusFile());
            Assert.Equal(CPIStatusFile.ErrorNo.claimed, first.Claim("editing"));
            // A claim creates both an info file and a lock file.
            Assert.Equal(new[] { "cpistatus.info", "cpistatus.lock" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
            // The second claimant is refused and learns the holder's action, user and machine from
            // the info file.
            Assert.Equal(CPIStatusFile.ErrorNo.inUse, second.Claim("reading"));
            Assert.Equal("editing", second.Action);
            Assert.Equal(Environment.UserName, second.User);
            Assert.Equal(Environment.MachineName, second.PC);

            first.Release();
            // A second Release by the same holder must not throw.
            first.Release();
            Assert.Equal(CPIStatusFile.ErrorNo.claimed, second.Claim("reading"));
            // Roles swap: the first object now sees the folder in use with the second holder's
            // action.
            Assert.Equal(CPIStatusFile.ErrorNo.inUse, first.ReadStatusFile());
            Assert.Equal("reading", first.Action);
            second.Release();
            // Release removes the lock but keeps the info file.
            Assert.Equal(new[] { "cpistatus.info" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }
    }
}
