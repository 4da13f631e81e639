/*
 * Reads every .cpixml model part in one folder into a Project, lets the project merge the parts
 * and build its building structure, then prints what it registered: parts oldest first, objects
 * with mesh figures, the structure tree, named sets, and one object's properties including
 * inherited ones. All printing reads the project's registries, and it starts only after
 * ReadProjectFromXml and SetUpCoreModels have run. Exit code 1 means the folder is missing or has
 * no .cpixml files; otherwise the result is 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.BuildingStructure;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.Example
{
    /// <summary>
    /// Reads a folder of .cpixml model parts and prints what the library made of them.
    /// </summary>
    public static class Program
    {
        /// <summary>Reads the folder given as the first argument; exits 1 if it holds no .cpixml files.</summary>
        public static int Main(string[] args)
        {
            // Without an argument, a sample folder relative to the working directory is used.
            string folder = args.Length > 0 ? args[0] : "example/sample";
            if (!Directory.Exists(folder))
            {
                Console.WriteLine("Folder not found: " + folder);
                return 1;
            }
            // Only the folder itself is searched; subfolders are not looked at.
            if (Directory.GetFiles(folder, "*.cpixml").Length == 0)
            {
                Console.WriteLine("No .cpixml files in " + folder);
                return 1;
            }

            Project project = new Project("QuariNex example");
            // With a merged model in use, the merger does not register properties when it
            // registers a part; it registers them later, as it merges them into the merged model.
            project.UseMergedModel = true;
            project.UpdateBuildingModel = true;
            CpiXmlReaderBase reader = new CpiXmlReader(new CpiModelFactory());
            project.ReadProjectFromXml(folder, null, reader);
            project.SetUpCoreModels(folder);

            Console.WriteLine("Model parts:");
            foreach (KeyValuePair<string, CpiObjects> part in project.GetModelPartsSortedByCreatedDate())
            {
                Console.WriteLine("  {0}  (created {1:yyyy-MM-dd})", Path.GetFileName(part.Key), part.Value.Context.CreatedTime);
            }

            Console.WriteLine("Objects:");
            // Ordinal ordering keeps the listing the same on every culture.
            foreach (CpiObject obj in project.CoreModelCpiObject.Values.OrderBy(o => o.ID, StringComparer.Ordinal))
            {
                Object3D o3d = obj as Object3D;
                string text = string.Format("  {0,-10} {1,-13} {2}", obj.GetType().Name, obj.ID, obj.Name);
                // Objects without triangles print only their one summary line.
                if (o3d != null && o3d.TrianglesCount > 0)
                {
                    BoundingBox box = o3d.UpdateBoundingBox();
                    // The mesh volume is in model units cubed, so the scale factor is cubed too;
                    // negative objects are openings and name the object they cut.
                    text += string.Format("\n      {0} vertices, {1} triangles, volume {2:0.###} m3{3}, box ({4}, {5}, {6})..({7}, {8}, {9}) {10}",
                        o3d.VerticesCount, o3d.TrianglesCount, Volume(o3d) * Math.Pow(Util.Unit.Scale(o3d.Unit) / 100, 3), o3d.Negative ? " (opening of " + o3d.RefID + ")" : "",
                        box.minX, box.minY, box.minZ, box.maxX, box.maxY, box.maxZ, o3d.Unit);
                }
                Console.WriteLine(text);
            }

            Console.WriteLine("Building structure:");
            // In the default Integrate mode the registered items are the children of one root item.
            foreach (BsItem root in project.CoreModelBuildingModel.Values.Select(b => (BsItem)(b.Parent ?? b)).Distinct())
            {
                PrintBsItem(root, "  ");
            }

            Console.WriteLine("Sets:");
            // Sets without a name are left out.
            foreach (Set set in project.CoreModelCpiSet.Values.Where(s => !string.IsNullOrEmpty(s.Name)))
            {
                Console.WriteLine("  {0} ({1}): {2}", set.Name, set.ID, string.Join(", ", set.ElementIDs));
            }

            // One object whose containers add properties to its own, if there is one.
            List<Object3D> solids = project.CoreModelCpiObject.Values.OfType<Object3D>().Where(o => !o.Negative).OrderBy(o => o.ID, StringComparer.Ordinal).ToList();
            // An object inherits something exactly when the container-level lookup finds more
            // properties than a lookup by its own ID; if none does, the first solid is shown.
            CpiObject shown = solids.FirstOrDefault(o => project.FindProperties(o, Project.PropertyInheritance.ContainerLevel).Count() > project.FindProperties(o.ID).Count())
                ?? solids.FirstOrDefault();
            if (shown != null)
            {
                Console.WriteLine("Properties of {0}, inherited ones included:", shown.ID);
                List<IProperty> props = project.FindProperties(shown, Project.PropertyInheritance.ContainerLevel).OrderBy(p => p.Name).ToList();
                foreach (IProperty p in props)
                {
                    // A property whose ObjID differs from the shown object came from a container.
                    Console.WriteLine("  {0} = {1}{2}{3}", p.Name, p.Value, string.IsNullOrEmpty(p.Unit) ? "" : " " + p.Unit, p.ObjID != shown.ID ? "  (from " + p.ObjID + ")" : "");
                }
                IProperty inherited = props.FirstOrDefault(p => p.ObjID != shown.ID);
                if (inherited != null)
                {
                    // Looking up one inherited name again with the same inheritance level shows
                    // which object supplies the value.
                    IProperty found = project.FindProperty(shown, inherited.Name, Project.PropertyInheritance.ContainerLevel);
                    Console.WriteLine("  FindProperty({0}, {1}) = {2}, found on {3}", shown.ID, inherited.Name, found.Value, found.ObjID);
                }
            }
            return 0;
        }

        private static void PrintBsItem(BsItem item, string indent)
        {
            // When there are no objects the string is empty, so no ": " suffix is printed.
            string objects = string.Join(", ", item.ObjectList.Select(o => o.ID));
            // An item without a name is printed as "(root)".
            Console.WriteLine("{0}{1}{2}{3}", indent, string.IsNullOrEmpty(item.Name) ? "(root)" : item.Name,
                item.ContainerID != null ? " [container " + item.ContainerID + "]" : "", objects.Length > 0 ? ": " + objects : "");
            foreach (BsItem child in item.Children)
            {
                PrintBsItem(child, indent + "  ");
            }
        }

        /// <summary>Volume of a closed, outward-wound mesh: the sum of the signed tetrahedra to the origin.</summary>
        private static double Volume(Object3D obj)
        {
            double v = 0;
            foreach (ITriangle t in obj.AllTriangles())
            {
                IVertex a = t[0], b = t[1], c = t[2];
                // This is the triple product a·(b×c), six times the signed tetrahedron volume. For
                // a=(1,0,0), b=(0,1,0), c=(0,0,1) it gives 1, so 1/6.
                v += a.X * (b.Y * c.Z - b.Z * c.Y) - a.Y * (b.X * c.Z - b.Z * c.X) + a.Z * (b.X * c.Y - b.Y * c.X);
            }
            // The division by 6 is done once, after summing all triangles.
            return v / 6;
        }
    }
}
