using System;
using System.IO;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using Container = QuariNex.Components.Model.Geometry3D.Container;

namespace QuariNex.Components.Model.Tests
{
    /// <summary>
    /// Small models for the tests: cubes, model parts and folders of .cpixml files.
    /// </summary>
    internal static class TestModels
    {
        private static readonly int[][] CubeTriangles =
        {
            new[] { 0, 2, 1 }, new[] { 0, 3, 2 }, new[] { 4, 5, 6 }, new[] { 4, 6, 7 },
            new[] { 0, 1, 5 }, new[] { 0, 5, 4 }, new[] { 2, 3, 7 }, new[] { 2, 7, 6 },
            new[] { 0, 4, 7 }, new[] { 0, 7, 3 }, new[] { 1, 2, 6 }, new[] { 1, 6, 5 },
        };

        /// <summary>The eight corners of an axis-parallel cube.</summary>
        public static Vertex[] CubeCorners(double x, double y, double z, double size)
        {
            Vertex[] v = new Vertex[8];
            for (int i = 0; i < 8; i++)
            {
                v[i] = new Vertex(x + ((i == 1 || i == 2 || i == 5 || i == 6) ? size : 0),
                                  y + ((i == 2 || i == 3 || i == 6 || i == 7) ? size : 0),
                                  z + (i >= 4 ? size : 0));
            }
            return v;
        }

        /// <summary>
        /// A cube of 12 outward-wound triangles; every triangle gets its own vertex instances, so
        /// sharing is left to the object.
        /// </summary>
        public static Object3D Cube(string id, double x, double y, double z, double size)
        {
            Object3D obj = new Object3D(id, id, Model.CPI.Core.BaseUnit);
            foreach (int[] t in CubeTriangles)
            {
                Vertex[] v = CubeCorners(x, y, z, size);
                obj.Add(new Triangle(v[t[0]], v[t[1]], v[t[2]]));
            }
            return obj;
        }

        /// <summary>
        /// A model part: root container "rc-tag" with container "c-tag" holding the objects (default
        /// material, a "Material" property each) and an object set "set-tag" of all of them.
        /// </summary>
        public static CpiObjects Part(string tag, DateTime created, params Object3D[] objects)
        {
            CpiObjects part = new CpiObjects();
            part.Context.CreatedTime = created;
            RootContainer root = new RootContainer("rc-" + tag, "Root " + tag);
            Container container = new Container("c-" + tag, "Container " + tag);
            Material material = Geometry3D.Common.AddDefaultMaterialToMaterialSection(part.ObjectSection.MaterialSection, EMaterialType.Default);
            ObjectSet set = new ObjectSet("set-" + tag, "Set " + tag);
            foreach (Object3D obj in objects)
            {
                obj.Material = material;
                container.AddObject3D(obj);
                set.AddElement(obj);
                part.ObjectSection.PropertySection.AddProperty(new Property(obj.ID, "Material", "xs:string", "Concrete"));
            }
            root.AddContainer(container);
            part.ObjectSection.AddRootContainer(root);
            part.ObjectSection.SetSection.AddSet(set);
            return part;
        }

        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "qnx-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes the part as folder/name and returns the path.</summary>
        public static string Write(CpiObjects part, string folder, string name)
        {
            string file = Path.Combine(folder, name);
            QuariNex.Components.CPI.Xml.Common.WriteToFile(part, file, false);
            return file;
        }

        /// <summary>
        /// A folder with two parts: "walls.cpixml" (wall-1, wall-2) and the newer "slabs.cpixml"
        /// (slab-1).
        /// </summary>
        public static string TwoPartFolder()
        {
            string folder = NewFolder();
            Write(Part("walls", new DateTime(2024, 1, 1), Cube("wall-1", 0, 0, 0, 10), Cube("wall-2", 20, 0, 0, 10)), folder, "walls.cpixml");
            Write(Part("slabs", new DateTime(2024, 2, 1), Cube("slab-1", 0, 0, 20, 10)), folder, "slabs.cpixml");
            return folder;
        }

        /// <summary>
        /// A project with a reader on a new CpiModelFactory, as a host joins them, that merges its
        /// parts and builds the building structure.
        /// </summary>
        public static Project ReadFolder(string folder, out CpiXmlReaderBase reader)
        {
            Project project = new Project("tests");
            project.UseMergedModel = true;
            project.UpdateBuildingModel = true;
            reader = new CpiXmlReader(new CpiModelFactory());
            project.ReadProjectFromXml(folder, null, reader);
            project.SetUpCoreModels(folder);
            return project;
        }

        /// <summary>
        /// Writes the part, reads it back through a project as a host does and returns the part
        /// read; written is the file's text, rewritten the text of the part read written again.
        /// </summary>
        public static CpiObjects RoundTrip(CpiObjects part, out string written, out string rewritten)
        {
            string folder = NewFolder();
            string file = Write(part, folder, "part.cpixml");
            CpiObjects back = ReadFolder(folder, out CpiXmlReaderBase reader).CoreModelModelPart[file.ToLower()];
            written = File.ReadAllText(file);
            rewritten = File.ReadAllText(Write(back, NewFolder(), "part.cpixml"));
            return back;
        }
    }
}
