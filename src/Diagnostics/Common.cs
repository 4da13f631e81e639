/*
 * Diagnostic helpers that dump 3D geometry for inspection, either as XML-like lines on
 * System.Diagnostics.Trace or as a standalone CPI file. The trace methods look up each triangle or
 * polygon point in the owning Object3D's vertex sequence, then print that position index next to
 * the point's coordinates. Each export method builds a fresh CpiObjects document with one root
 * container holding one container. It wraps the given geometry in a new Object3D that has a
 * default material, or adds a caller's Object3D as it is, and then writes the document with
 * Xml.Common.WriteToFile. When no path is given, each method writes to its own fixed file name in
 * the temp directory.
 */
using QuariNex.Components.Model.Geometry3D;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Util;
using System.IO;
using System.Text;
using QuariNex.Components.Model.CPI;
using System.Diagnostics;
using QuariNex.Components.CPI.Common;
using Point = QuariNex.Components.Util.Geometry3D.Point;
using Xml = QuariNex.Components.CPI.Xml;
using Container = QuariNex.Components.Model.Geometry3D.Container;

namespace QuariNex.Components.Model.Diagnostics
{
    /// <summary>
    /// Stateless static helpers; every method builds its own objects and shares nothing between
    /// calls.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Prints one &lt;p&gt; line per triangle corner, then a &lt;t&gt; line with the three
        /// corner indices. An index is the position of the first vertex in object3D.Vertices that
        /// compares equal to the corner with ==. For example, if the second corner matches the
        /// vertex at position 4, the output contains p nr="4" and t p2="4".
        /// </summary>
        public static void TraceTriangle(Object3D object3D, Triangle triangle)
        {
            IEnumerable<IVertex> iterPoints = object3D.Vertices;
            int[] i;

            // Indices start at 0. A corner with no matching vertex keeps 0 in the <t> line, while
            // its <p> line shows nr equal to the vertex count, because nr1 keeps counting to the
            // end of the loop.
            i = new int[3] { 0, 0, 0 };
            for (int j = 0; j < 3; j++)
            {
                Point p1 = triangle.Points[j];

                int nr1 = 0;
                // The vertex sequence is enumerated from the start again for each corner, so the
                // lookup costs up to corners times vertices comparisons.
                foreach (IVertex p2 in iterPoints)
                {
                    if (p1 == p2)
                    {
                        i[j] = nr1;
                        break;
                    }
                    nr1++;
                }

                string x = CpiXmlConvert.ToString(p1.X);
                string y = CpiXmlConvert.ToString(p1.Y);
                string z = CpiXmlConvert.ToString(p1.Z);
                // nr is the matched index, or the number of vertices when nothing matched.
                Trace.WriteLine(string.Format("<p nr=\"{0}\" x=\"{1}\" y=\"{2}\" z=\"{3}\" />", nr1, x, y, z));
            }
            Trace.WriteLine(string.Format("<t p1=\"{0}\" p2=\"{1}\" p3=\"{2}\" />", i[0], i[1], i[2]));
        }
        /// <summary>
        /// Writes a single triangle as a complete CPI document, so it can be opened on its own. A
        /// null or empty path falls back to the temp directory.
        /// </summary>
        public static void ExportTriangle(Triangle triangle, string fileNameAndPath)
        {
            // The default name is fixed, so each call without a path overwrites the file written
            // by the previous such call.
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$triangle.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            // Each id is "test::" plus a freshly created id, so every export gets new ids for the
            // root container, the container and the object.
            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            // The default material is registered in this document's own material section, so the
            // file that is written contains the material assigned to the object.
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            // The material is set before the triangle is added, the same order the list variants
            // keep.
            obj3D.Material = matDef;
            obj3D.Add(triangle); //Fügt das Dreieck dem Objekt hinzu
            // The hierarchy is linked bottom-up (object into container, container into root, root
            // into the object section) before the document is written.
            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// Same document layout as ExportTriangle, but with every triangle in one Object3D. An
        /// empty sequence still writes a file whose object has no triangles.
        /// </summary>
        public static void ExportTriangleList(IEnumerable<Triangle> triangles, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$triangleList.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;  //Material muss vor den Eckpunkten hinzugefügt werden

            foreach (Triangle triangle in triangles)
            {
                obj3D.Add(triangle); //Fügt die Dreiecke dem Objekt hinzu
            }
            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// Prints one &lt;p&gt; line per polygon point, then one &lt;pl&gt; line whose points
        /// attribute lists the matched vertex indices separated by spaces. For example, points that
        /// match vertices 2, 5 and 7 produce points="2 5 7".
        /// </summary>
        public static void TracePolygon(Object3D object3D, Polygon polygon)
        {
            IEnumerable<IVertex> iterPoints = object3D.Vertices;
            StringBuilder sb = new StringBuilder();
            int j = 0;

            foreach (Point p1 in polygon.Points)
            {
                int nr1 = 0;
                foreach (IVertex p2 in iterPoints)
                {
                    if (p1 == p2)
                    {
                        // Only matched points add an index. A point with no equal vertex is left
                        // out of the list, so the list can be shorter than the length attribute.
                        sb.Append(nr1.ToString());
                        sb.Append(" ");
                        break;
                    }
                    nr1++;
                }

                string x = CpiXmlConvert.ToString(p1.X);
                string y = CpiXmlConvert.ToString(p1.Y);
                string z = CpiXmlConvert.ToString(p1.Z);
                Trace.WriteLine(string.Format("<p nr=\"{0}\" x=\"{1}\" y=\"{2}\" z=\"{3}\" />", nr1, x, y, z));
                j++;
            }

            // TrimEnd drops the space that was appended after the last index.
            string ptsString = sb.ToString().TrimEnd();

            // Closed polygons leave out the type attribute; any other type is written by its enum
            // name.
            if (polygon.Type == EPolylineType.Closed)
                Trace.WriteLine(string.Format("<pl length=\"{0}\" points=\"{1}\" />", polygon.PointsCount, ptsString));
            else
                Trace.WriteLine(string.Format("<pl type=\"{0}\" length=\"{1}\" points=\"{2}\" />", polygon.Type.ToString(), polygon.PointsCount, ptsString));
        }
        /// <summary>
        /// Exports one polygon in the same single-object layout as ExportTriangle.
        /// </summary>
        public static void ExportPolygon(Polygon poly, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$polygon.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;
            obj3D.Add(poly); //Fügt den Polygon dem Objekt hinzu
            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// All polygons go into one Object3D, so they share the single default material.
        /// </summary>
        public static void ExportPolygonList(IEnumerable<Polygon> polygons, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$polygonList.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;  //Material muss vor den Eckpunkten hinzugefügt werden

            foreach (Polygon polygon in polygons)
            {
                obj3D.Add(polygon); //Fügt die Polygone dem Objekt hinzu
            }

            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// Exports one face in the same single-object layout as ExportTriangle.
        /// </summary>
        public static void ExportFace(Face face, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$face.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;
            obj3D.Add(face); //Fügt die Fläche dem Objekt hinzu
            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// All faces go into one Object3D with the one default material; an empty sequence writes
        /// an object with no faces.
        /// </summary>
        public static void ExportFaceList(IEnumerable<Face> faces, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$faceList.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;  //Material muss vor den Eckpunkten hinzugefügt werden

            foreach (Face face in faces)
            {
                obj3D.Add(face); //Fügt die Flächen dem Objekt hinzu
            }

            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// Exports one solid in the same single-object layout as ExportTriangle.
        /// </summary>
        public static void ExportSolid(Solid solid, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$solid.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;
            obj3D.Add(solid); //Fügt den Solid dem Objekt hinzu
            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// All solids go into one Object3D with the one default material; an empty sequence writes
        /// an object with no solids.
        /// </summary>
        public static void ExportSolidList(IEnumerable<Solid> solids, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$solidList.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");
            Object3D obj3D = new Object3D(("test::" + Util.Common.CreateID()), "test-obj3D", Model.CPI.Core.BaseUnit);
            Geometry3D.Material matDef = Geometry3D.Common.AddDefaultMaterialToMaterialSection(cpiObjs.ObjectSection.MaterialSection, EMaterialType.Default);

            obj3D.Material = matDef;  //Material muss vor den Eckpunkten hinzugefügt werden

            foreach (Solid solid in solids)
            {
                obj3D.Add(solid); //Fügt die Solids dem Objekt hinzu
            }

            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }

        /// <summary>
        /// Unlike the other exports, this one creates no new Object3D and no material. The caller's
        /// object is attached to the new container as it is, and nothing is added to the document's
        /// material section.
        /// </summary>
        public static void ExportObject3d(Object3D obj3D, string fileNameAndPath)
        {
            if (string.IsNullOrEmpty(fileNameAndPath))
                fileNameAndPath = Path.GetTempPath() + "\\$object3D.cpixml";

            CpiObjects cpiObjs = new CpiObjects();

            RootContainer root = new RootContainer(("test::" + Util.Common.CreateID()), "test-rc");
            Container comp = new Container(("test::" + Util.Common.CreateID()), "test-c");

            comp.AddObject3D(obj3D);
            root.AddContainer(comp);
            cpiObjs.ObjectSection.AddRootContainer(root);
            Xml.Common.WriteToFile(cpiObjs, fileNameAndPath, false);
        }
    }
}
