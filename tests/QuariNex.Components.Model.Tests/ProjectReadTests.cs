using System.IO;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class ProjectReadTests
    {
        [Fact]
        public void ReadsAFolderOfModelParts()
        {
            string folder = TestModels.TwoPartFolder();
            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);

            Assert.Contains(Path.Combine(folder, "walls.cpixml").ToLower(), project.CoreModelModelPart.Keys);
            Assert.Contains(Path.Combine(folder, "slabs.cpixml").ToLower(), project.CoreModelModelPart.Keys);
            Object3D wall = project.CoreModelCpiObject.FindObject("wall-1") as Object3D;
            Assert.NotNull(wall);
            Assert.Equal(8, wall.VerticesCount);
            Assert.NotNull(project.CoreModelCpiObject.FindObject("slab-1"));
            Assert.NotNull(project.MergedModel);
        }
    }
}
