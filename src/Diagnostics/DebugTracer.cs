/*
 * Appends human-readable dumps of polygons, triangles, vertices and conflict graphs to a text file
 * named DebugTrace.txt, resolved against the process's current directory, and exports whole 3D
 * objects to numbered files. Each print method opens its own appending writer, writes and closes
 * it, and the composite dumps, such as the polygon set and the conflict graph, call the simpler
 * printers in turn, closing any writer of their own before doing so. Coordinates are written
 * right-aligned in 14 characters with eight decimals. The static counters are shared by every
 * caller for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Diagnostics
{
    public static class DebugTracer
    {
        #region private properties

        private const string FILE_NAME = "DebugTrace.txt";

        /// <summary>
        /// Counts ExportObject3D calls to give each export a distinct file name.
        /// </summary>
        private static int obj3dNo;
        /// <summary>
        /// Incremented after each polygon is printed.
        /// </summary>
        private static int polygonNo;
        #endregion private properties

        #region public methods
        /// <summary>
        /// Appends the text as one line and returns 0; WriteLine with a single string applies no
        /// format placeholders, so braces in the text are written as they are.
        /// </summary>
        public static int PrintString(string Output)
        {
            using (StreamWriter sw = File.AppendText(FILE_NAME))
            {
                if(sw != null)
                {
                    sw.WriteLine(Output);
                    sw.Close();
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        public static int PrintPolygon(string header, Polygon polygon)
        {
            using (StreamWriter sw = File.AppendText(FILE_NAME))
            {
                if (sw != null)
                {
                    sw.WriteLine(header);
                    int polyCnt = polygon.PointsCount;
                    sw.WriteLine("polygon: number of points = {0}", polyCnt);
                    // Null vertices are skipped but still use up an index, so the count line can
                    // exceed the number of pnt lines.
                    for (int i = 0; i < polygon.PointsCount; i++)
                    {
                        Vertex vtx = polygon[i];
                        if (vtx != null)
                        {
                            // A field such as {1, 14:f8} right-aligns in 14 characters with eight
                            // decimals, so X = 1.5 prints as four spaces followed by 1.50000000.
                            sw.WriteLine("pnt[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", i, vtx.X, vtx.Y, vtx.Z);
                        }
                    }
                    sw.WriteLine("");
                    sw.Close();
                    polygonNo++;
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        public static int PrintHashSetPolygon(string header, HashSet<Polygon> hashsetPolygon)
        {
            string headerPoly;

            int hsSize = hashsetPolygon.Count;

            headerPoly = header + " number of polygons = " + hsSize.ToString();
            PrintString(headerPoly); 

            // The count is reused as a running index starting at 1, so a set of three polygons
            // prints headers polygon[1] to polygon[3], in whatever order the HashSet enumerates.
            hsSize = 0;
            foreach (Polygon polygon in hashsetPolygon)
            {
                hsSize++;
                headerPoly = "polygon[" + hsSize.ToString() + "]";
                PrintPolygon(headerPoly, polygon);
            }
            return 0;
        }
        /// <summary>
        /// 	Method to export Dictionary types
        /// </summary>
        public static long PrintVertexDictionary(Dictionary<Vertex, Vertex> vtxDict)
        { 
            KeyValuePair<Vertex, Vertex> kvp = default(KeyValuePair<Vertex, Vertex>);
            Vertex vtx = null;
            Vertex vtxVal = null;
            List<KeyValuePair<Vertex, Vertex>> filtered_kvps = new List<KeyValuePair<Vertex, Vertex>>();
            // The dictionary is copied into a list so entries can be addressed by index; each
            // entry then writes a vtxKey line and a vtxValue line that share that index.
            filtered_kvps = vtxDict.ToList( );

            using (StreamWriter sw = File.AppendText(FILE_NAME))
            {
                if (sw != null)
                {
                    int VtxCount = filtered_kvps.Count();
                    sw.WriteLine("vtx-Dictionary: number of points = {0}", VtxCount);
                    for (int i = 0; i < VtxCount; i++)
                    {
                        kvp = filtered_kvps[i];
                        vtx = kvp.Key;
                        sw.WriteLine("vtxKey[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", i, vtx.X, vtx.Y, vtx.Z);
                        vtxVal = kvp.Value;
                        sw.WriteLine("vtxValue[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", i, vtxVal.X, vtxVal.Y, vtxVal.Z);
                    }
                    sw.WriteLine("");
                    sw.Close();
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        public static int ExportObject3D(Object3D obj3d)
        {
            obj3dNo++;
            // The first export goes to zzObject3d_1.cpixml and the second to zzObject3d_2.cpixml,
            // both in the current directory.
            string fnc = "zzObject3d_" + obj3dNo.ToString() + ".cpixml";

            Common.ExportObject3d(obj3d, fnc);

            return 0;
        }
        public static int PrintTriangle(string header, Triangle triangle)
        {
            Polygon polygon = new Polygon();
            for (int i = 0; i < triangle.PointsCount; i++)
            {
                polygon.Append(triangle.GetPoint(i));
            }
            // Repeating the first point closes the ring, so a three-point triangle prints as four
            // points with the last equal to the first.
            polygon.Append(triangle.GetPoint(0));
            // The type is set only on this temporary copy, and PrintPolygon does not read it.
            polygon.Type = EPolylineType.HullLine;
            return PrintPolygon(header, polygon);
        }

        /// <summary>
        /// The count line, one line per point (printed by PrintVertex) and a blank line, each
        /// appended by its own call so that no writer is open while another appends.
        /// </summary>
        public static long PrintIVertexList(List<IVertex> vertices)
        {
            Vertex vtx = null;
            int Cnt = vertices.Count();
            PrintString(string.Format("vtx-List: number of points = {0}", Cnt));
            for (int i = 0; i < Cnt; i++)
            {
                // Items that are not a Vertex become null, and PrintVertex writes no line for
                // them, so fewer lines may follow than the count states.
                vtx = vertices[i] as Vertex;
                PrintVertex(i, vtx);
            }
            return PrintString("");
        }
        public static long PrintConflictGraph(Dictionary<object, HashSet<object>> conflictGraph)
        {
           KeyValuePair<object, HashSet<object>> kvp;
           List<KeyValuePair<object, HashSet<object>>> filtered_kvps = new List<KeyValuePair<object, HashSet<object>>>();
           // A key that is a vertex is followed by its related triangles, and a key that is a
           // triangle by its related vertices; a key of any other type prints nothing beyond the
           // count line.
           filtered_kvps = conflictGraph.ToList( );

            try
            {
                int Cnt = filtered_kvps.Count();
                string state = "ConflictGraph-Dictionary: number of entries=" + Cnt.ToString();
                PrintString(state);
                for (int i = 0; i < Cnt; i++)
                {
                    kvp = filtered_kvps[i];
                    Vertex vtxKey = kvp.Key as Vertex;
                    if (vtxKey != null)
                    {
                        // This writer is closed before PrintTriangle runs, since every printer
                        // opens its own appending writer on the same file.
                        using (StreamWriter sw = File.AppendText(FILE_NAME))
                        {
                            if (sw != null)
                            {
                                sw.WriteLine("vtxKey[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", i, vtxKey.X, vtxKey.Y, vtxKey.Z);
                                sw.Close();
                            }
                        }
                        long j = 0;
                        HashSet<object> triangleHashSet = kvp.Value;
                        // A vertex key with no triangle set prints only its own line.
                        if (triangleHashSet == null)
                        {
                            continue;
                        }
                        foreach (Object triangle in triangleHashSet)
                        {
                            state = " related Triangle[" + j.ToString() + "]";
                            PrintTriangle(state, triangle as Triangle);
                            j++;
                        }
                    }
                    Triangle dTriangle = kvp.Key as Triangle;
                    if (dTriangle != null)
                    {
                        state = "dTriangle[" + i.ToString() + "]";
                        PrintTriangle(state, dTriangle);
                        HashSet<object> vertexHashSet = kvp.Value;
                        if (vertexHashSet != null)
                        {
                            // The count goes out through PrintString before this writer opens, so
                            // the two never hold the file at the same time.
                            var VtxHSC = vertexHashSet.Count;
                            state = " number of related Vertices = " + VtxHSC.ToString();
                            PrintString(state);
                            using (StreamWriter sw = File.AppendText(FILE_NAME))
                            {
                                long k = 0;
                                foreach (var vertex in vertexHashSet)
                                {
                                    var relatedVertex = vertex as Vertex;
                                    if (sw != null)
                                    {
                                        sw.WriteLine("  Vtx[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", k, relatedVertex.X, relatedVertex.Y, relatedVertex.Z);
                                    }
                                    k++;
                                }
                                // A line holding a single space ends each vertex block.
                                sw.WriteLine(" ");
                                sw.Close();
                            }
                        }

                    }
                }
            }
            catch 
            {
                // Any exception during the dump stops it and returns 1; lines already appended
                // stay in the file.
                return 1;
            }

            return 0;
        }
        public static int PrintVertex(int iCnt, Vertex vtx)
        {
           using (StreamWriter sw = File.AppendText(FILE_NAME))
            {
                if (sw != null)
                {
                    if (vtx != null)
                    {
                        // The index is the one the caller passes in, and a null vertex writes
                        // nothing yet still returns 0.
                        sw.WriteLine(" Vertex[{0}]: {1, 14:f8} {2, 14:f8} {3, 14:f8} ", iCnt, vtx.X, vtx.Y, vtx.Z);
                    }
                    sw.Close();
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        #endregion public methods
    }
}
