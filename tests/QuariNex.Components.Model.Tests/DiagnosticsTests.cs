/*
 * Tests the diagnostic helpers: geometry exported through Diagnostics.Common must read back as
 * model parts, trace calls must write point, triangle and polygon lines that use the object's
 * vertex indices, and DebugTracer must append to DebugTrace.txt in the order of its calls. The
 * DebugTracer test points Environment.CurrentDirectory, which is process-wide, at a fresh folder
 * and restores it in a finally block. The collection with parallelization disabled keeps other
 * tests from running while the directory is changed. ReadSingleObject reads back one exported file
 * for the assertions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Diagnostics;
using QuariNex.Components.Model.Geometry3D;
using Xunit;
using DiagnosticsCommon = QuariNex.Components.Model.Diagnostics.Common;

namespace QuariNex.Components.Model.Tests
{
    /// <summary>DebugTracer writes into the working directory, so its tests run apart from all others.</summary>
    [CollectionDefinition("working directory", DisableParallelization = true)]
    public class WorkingDirectoryCollection
    {
    }

    [Collection("working directory")]
    public class DiagnosticsTests
    {
        private static Object3D ReadSingleObject(string file)
        {
            // Single() throws unless the file holds exactly one geometry object, so every
            // read-back also checks that the export wrote one object.
            return (Object3D)new CpiXmlReader(new CpiModelFactory()).ReadCpiFile(file).ObjectSection.GetGeometryObjects().Single();
        }

        [Fact]
        public void ExportedGeometryIsReadBackAsAModelPart()
        {
            string folder = TestModels.NewFolder();
            Vertex[] c = TestModels.CubeCorners(0, 0, 0, 1);
            // The two triangles share corners c[0] and c[2], so four distinct vertices are
            // exported, which the read-back asserts as VerticesCount 4.
            DiagnosticsCommon.ExportTriangleList(new[] { new Triangle(c[0], c[2], c[1]), new Triangle(c[0], c[3], c[2]) }, Path.Combine(folder, "triangles.cpixml"));
            Face face = new Face();
            face.Add(new Triangle(c[4], c[5], c[6]));
            Solid solid = new Solid();
            solid.Add((IFace)face);
            DiagnosticsCommon.ExportSolid(solid, Path.Combine(folder, "solid.cpixml"));
            DiagnosticsCommon.ExportObject3d(TestModels.Cube("cube", 0, 0, 0, 2), Path.Combine(folder, "cube.cpixml"));

            Project project = TestModels.ReadFolder(folder, out CpiXmlReaderBase reader);

            foreach (string name in new[] { "triangles.cpixml", "solid.cpixml", "cube.cpixml" })
            {
                // The expected key is the full path lowered, because the project's keys are
                // compared in lower case here.
                Assert.Contains(Path.Combine(folder, name).ToLower(), project.CoreModelModelPart.Keys);
            }
            Object3D triangles = ReadSingleObject(Path.Combine(folder, "triangles.cpixml"));
            Assert.Equal(2, triangles.Triangles.Count());
            Assert.Equal(4, triangles.VerticesCount);
            Assert.NotNull(triangles.Material);
            Assert.Single(ReadSingleObject(Path.Combine(folder, "solid.cpixml")).Solids.Single().Faces.Single().Triangles);
            // The whole cube was exported, so it is found by its id in the core model with its 12
            // triangles and 8 shared corners.
            Object3D cube = (Object3D)project.CoreModelCpiObject.FindObject("cube");
            Assert.Equal(12, cube.Triangles.Count());
            Assert.Equal(8, cube.VerticesCount);
        }

        [Fact]
        public void TraceLinesIndexTheObjectsVertices()
        {
            Object3D cube = TestModels.Cube("cube", 0, 0, 0, 2);
            Polygon polygon = new Polygon(EPolylineType.Closed);
            foreach (IVertex v in cube.Vertices.Take(4))
            {
                polygon.AppendVertex(v);
            }
            StringWriter text = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            try
            {
                // ElementAt(1) is the cube's second triangle; its corners are the object's
                // vertices 0, 3 and 1, as the t line below asserts.
                DiagnosticsCommon.TraceTriangle(cube, (Triangle)cube.Triangles.ElementAt(1));
                DiagnosticsCommon.TracePolygon(cube, polygon);
                // Flushed before the listener is removed, so buffered trace text reaches the
                // StringWriter.
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string trace = text.ToString();
            // Each traced point carries its index in nr; index 3 of the size-2 cube is (0, 2, 0).
            Assert.Contains("<p nr=\"3\" x=\"0\" y=\"2\" z=\"0\" />", trace);
            Assert.Contains("<t p1=\"0\" p2=\"3\" p3=\"1\" />", trace);
            // The polygon was built from the first four vertices, so it lists indices 0 1 2 3.
            Assert.Contains("<pl length=\"4\" points=\"0 1 2 3\" />", trace);
        }

        [Fact]
        public void DebugTracerAppendsInCallOrder()
        {
            string folder = TestModels.NewFolder();
            string saved = Environment.CurrentDirectory;
            Object3D cube = TestModels.Cube("cube", 0, 0, 0, 2);
            // DebugTracer writes DebugTrace.txt and the exported file relative to the current
            // directory, so that directory is switched to the fresh folder and restored in finally
            // even if a call throws.
            Environment.CurrentDirectory = folder;
            try
            {
                DebugTracer.PrintString("start");
                DebugTracer.PrintIVertexList(cube.Vertices.Take(2).ToList());
                DebugTracer.PrintTriangle("triangle", (Triangle)cube.Triangles.First());
                DebugTracer.ExportObject3D(cube);
            }
            finally
            {
                Environment.CurrentDirectory = saved;
            }

            string[] lines = File.ReadAllLines(Path.Combine(folder, "DebugTrace.txt"));
            // Collapses runs of spaces so the padded vertex lines compare independent of column
            // widths.
            Func<int, string> words = i => string.Join(" ", lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new[] { "start", "vtx-List: number of points = 2" }, lines.Take(2));
            Assert.Equal("Vertex[0]: 0.00000000 0.00000000 0.00000000", words(2));
            Assert.Equal("Vertex[1]: 2.00000000 2.00000000 0.00000000", words(3));
            Assert.Equal(new[] { "", "triangle", "polygon: number of points = 4" }, lines.Skip(4).Take(3));
            Assert.Equal("pnt[3]: 0.00000000 0.00000000 0.00000000", words(10));
            // ExportObject3D writes one file whose name starts with zzObject3d_; Single() requires
            // exactly one such file.
            Assert.Equal(12, ReadSingleObject(Directory.GetFiles(folder, "zzObject3d_*.cpixml").Single()).Triangles.Count());
        }
    }
}
