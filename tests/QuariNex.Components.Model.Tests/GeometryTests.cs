/*
 * Tests the geometry model: Object3D meshes with shared vertices, polygon and Delaunay
 * tessellation, bounding and oriented boxes, solid volumes and normal correction, openings cut out
 * of walls, faces and outlines found from triangles, curved faces, unit handling when CPI XML
 * files are read, and cuboid and slope checks. Fixtures come from TestModels cubes and the private
 * helpers here. Ring builds closed polygons, CubeSolid moves a cube's triangles into one face of a
 * solid, and WallWithOpening builds a wall and a negative opening. The opening refers to the wall
 * by id, and both share one container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.ClashDetection;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;
using Xunit;
using Container = QuariNex.Components.Model.Geometry3D.Container;
using Polygon = QuariNex.Components.Model.Geometry3D.Polygon;
using Triangle = QuariNex.Components.Model.Geometry3D.Triangle;
using Vertex = QuariNex.Components.Model.Geometry3D.Vertex;
using D2 = QuariNex.Components.Model.Geometry2D;

namespace QuariNex.Components.Model.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Unit z axis, used to turn objects in the xy plane.
        /// </summary>
        private static readonly Vector3 Z = new Vector3(0, 0, 1);

        /// <summary>A closed ring through the given corners (x, y, z triples).</summary>
        private static Polygon Ring(params double[] c)
        {
            Polygon p = new Polygon(EPolylineType.Polygon);
            for (int i = 0; i < c.Length; i += 3)
            {
                p.AppendVertex(new Vertex(c[i], c[i + 1], c[i + 2]));
            }
            // The first vertex instance is appended again to close the ring, so n corners give n +
            // 1 points; RemovePointAt(3) on a three-corner ring drops that closing point and
            // leaves the ring open.
            p.AppendVertex(p[0]);
            return p;
        }

        /// <summary>A solid of one face holding the cube's 12 triangles.</summary>
        private static Object3D CubeSolid(string id, double x, double y, double z, double size)
        {
            Object3D cube = TestModels.Cube(id, x, y, z, size);
            Face face = new Face(EFaceShape.Plane);
            // ToList copies the triangles first, because Remove changes TriangleList while the
            // loop runs.
            foreach (Triangle t in cube.TriangleList.ToList())
            {
                cube.Remove(t);
                face.Add(t);
            }
            Solid solid = new Solid();
            solid.Add(face);
            cube.Add(solid);
            return cube;
        }

        private static double Area(IEnumerable<Triangle> triangles)
        {
            return triangles.Sum(t => t.Area());
        }

        private static double Length(IVector3D v)
        {
            return Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
        }

        /// <summary>
        /// A 30x10x10 wall of three 10-cubes (inner walls left out), grouped into one face per side
        /// in a solid, in a container together with the 10-cube opening "o" cut through its middle.
        /// </summary>
        private static Object3D WallWithOpening()
        {
            HashSet<Triangle> triangles = new HashSet<Triangle>();
            for (int x = 0; x < 30; x += 10)
            {
                foreach (Triangle t in TestModels.Cube("x", x, 0, 0, 10).TriangleList)
                {
                    // Faces lying wholly at x = 10 or x = 20 are the inner walls between
                    // neighbouring cubes and are dropped. The first and last cube lose 2 triangles
                    // each and the middle cube loses 4, so 36 - 8 = 28 triangles remain.
                    if (!t.Points.All(p => p.X == 10) && !t.Points.All(p => p.X == 20))
                    {
                        // Each kept triangle gets new vertices, so it shares no corner instance
                        // with the source cube.
                        triangles.Add(new Triangle(new Vertex(t[0].X, t[0].Y, t[0].Z), new Vertex(t[1].X, t[1].Y, t[1].Z), new Vertex(t[2].X, t[2].Y, t[2].Z)));
                    }
                }
            }
            Object3D wall = new Object3D("w", "w", CPI.Core.BaseUnit);
            Solid solid = new Solid();
            // Triangles within one degree of each other form one face per side, which gives the
            // six faces asserted for the wall.
            foreach (Face face in Object3D.CreateFacesByAngle(triangles, Math.PI / 180))
            {
                solid.Add(face);
            }
            wall.Add(solid);
            Object3D opening = TestModels.Cube("o", 10, 0, 0, 10);
            // The opening is marked negative and tied to the wall by RefID; it sits in the same
            // container k as the wall.
            opening.Negative = true;
            opening.RefID = "w";
            Container container = new Container("k", "k");
            container.AddObject3D(wall);
            container.AddObject3D(opening);
            return wall;
        }

        [Fact]
        public void MeshObjectSharesVerticesAndRemovesParts()
        {
            Object3D cube = TestModels.Cube("c", 0, 0, 0, 10);
            Assert.Equal(8, cube.VerticesCount);
            Assert.Equal(8, cube.Vertices.Count());
            List<Triangle> triangles = cube.TriangleList.ToList();
            // Triangles of a TestModels cube share vertex instances: the first corner of the first
            // two triangles is the same object.
            Assert.Same(triangles[0][0], triangles[1][0]);

            Face face = new Face(EFaceShape.Plane);
            face.Add(triangles[0]);
            cube.Add(face);
            // DeepRemove takes the triangle out of the object and out of the face that also holds
            // it, so 12 becomes 11 and the face is left empty.
            cube.DeepRemove(triangles[0]);
            Assert.Equal(11, cube.TrianglesCount);
            Assert.Equal(0, face.TrianglesCount);

            Object3D copy = new Object3D("copy", "copy", cube.Unit);
            // CopyFrom builds new triangles (NotSame below) but keeps the 8 shared corners and the
            // 11 triangles.
            copy.CopyFrom(cube);
            Assert.Equal(8, copy.VerticesCount);
            Assert.Equal(11, copy.TrianglesCount);
            Assert.NotSame(triangles[1], copy.TriangleList.First());

            // a clash removes one vertex of its lines and keeps the others
            Clash clash = new Clash("k", "k");
            clash.AddLine(new Line(new Vertex(0, 0, 0), new Vertex(1, 0, 0)));
            clash.AddLine(new Line(new Vertex(1, 0, 0), new Vertex(2, 0, 0)));
            // The two lines use four vertex instances, but (1,0,0) occurs twice, so the count of 3
            // shows vertices are merged by coordinates.
            Assert.Equal(3, clash.VerticesCount);
            clash.RemoveVertex(new Vertex(1, 0, 0));
            Assert.Equal(2, clash.VerticesCount);
            Assert.Null(clash.FindVertex(1, 0, 0));

            // a geometry whose other lists were never used hands its triangles to a new owner
            Geometry geometry = new Geometry(CPI.Core.BaseUnit, 0.001, 3);
            Triangle lone = new Triangle(new Vertex(0, 0, 0), new Vertex(1, 0, 0), new Vertex(0, 1, 0));
            geometry.Triangles.Add(lone);
            geometry.ReAssignParent(copy);
            Assert.Same(copy, lone.Object3D);
        }

        [Fact]
        public void PolygonWithReversedHoleTessellatesToItsArea()
        {
            Polygon outer = Ring(0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0);
            Polygon hole = Ring(3, 3, 0, 3, 7, 0, 7, 7, 0, 7, 3, 0);
            // The hole runs clockwise, opposite to the outer ring; the area is 100 minus the 4x4
            // hole, 100 - 16 = 84.
            List<Triangle> triangles = Polygon.TessellatePolygonWithHoles(new List<Polygon> { outer, hole });
            Assert.Equal(84, Area(triangles), 6);
            // No triangle centre may lie strictly inside the hole; the 0.001 margins keep the
            // edges out of the test.
            Assert.All(triangles, t => Assert.False(t.Center.X > 3.001 && t.Center.X < 6.999 && t.Center.Y > 3.001 && t.Center.Y < 6.999));

            // an untessellated polygon is tessellated, one with an unusable tessellation is replaced
            Polygon bent = Ring(0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0);
            // The polygon is tessellated while it is flat, then one corner is lifted to z = 1, so
            // its stored triangles no longer match its points.
            bent.UpdateTessellation();
            bent.GetPoint(2).Z = 1;
            Object3D obj = new Object3D("p", "p", CPI.Core.BaseUnit);
            // This rectangle stands upright in the y = 0 plane and has no tessellation yet.
            obj.Add(Ring(0, 0, 0, 10, 0, 0, 10, 0, 5, 0, 0, 5));
            obj.Add(bent);
            List<string> errors = new List<string>();
            // One error is reported. Afterwards one polygon remains in PolygonList with two
            // triangles, two triangles sit directly on the object, and AllTriangles counts both
            // groups, 4 in all.
            obj.CompleteTessellation(0.001, errors);
            Assert.Single(errors);
            Assert.Equal(2, obj.TrianglesCount);
            Assert.Equal(2, obj.PolygonList.Single().TrianglesCount);
            Assert.Equal(4, obj.AllTriangles().Count);
        }

        [Fact]
        public void DelaunayGeneratorKeepsToAConcaveBoundary()
        {
            // Six corners of an L shape: a 10x10 square with the 5x5 top-right quadrant cut away,
            // area 100 - 25 = 75.
            double[] xy = { 0, 0, 10, 0, 10, 5, 5, 5, 5, 10, 0, 10 };
            D2.DelaunayInput input = new D2.DelaunayInput();
            List<D2.Vertex> corners = new List<D2.Vertex>();
            for (int i = 0; i < xy.Length; i += 2)
            {
                D2.Vertex v = new D2.Vertex(xy[i], xy[i + 1]);
                corners.Add(v);
                // Keys step by 2 with i, so they are 0, 2, …, 10 rather than the corner index.
                input.vertices.Add(i, v);
            }
            for (int i = 0; i < corners.Count; i++)
            {
                // The modulo joins the last corner back to corner 0, which closes the boundary.
                input.edges.Add(new D2.Edge(i.ToString(), corners[i], corners[(i + 1) % corners.Count]));
            }
            D2.Mesh mesh = new D2.DelaunayMeshGenerator().Generate("L", input, out string error);
            Assert.True(string.IsNullOrEmpty(error), error);
            // Six corners with no inner points give 6 - 2 = 4 triangles. Their areas, half the
            // absolute cross product, must sum to 75, so nothing in the cut-away quadrant is
            // meshed.
            Assert.Equal(4, mesh.triangles.Count);
            Assert.Equal(75, mesh.triangles.Sum(t => Math.Abs((t.GetPoint(1).X - t.GetPoint(0).X) * (t.GetPoint(2).Y - t.GetPoint(0).Y)
                - (t.GetPoint(2).X - t.GetPoint(0).X) * (t.GetPoint(1).Y - t.GetPoint(0).Y)) / 2), 6);
        }

        [Fact]
        public void BoundingBoxesOfObjectsAndContainers()
        {
            Object3D cube = TestModels.Cube("c", 0, 0, 0, 10);
            BoundingBox bb = cube.UpdateBoundingBox();
            Assert.Equal(new[] { 0.0, 0, 0, 10, 10, 10 }, new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ });

            Container container = new Container("k", "k");
            container.AddObject3D(cube);
            // Cube d spans x 20..30 and z -5..5, so the union is 0..30 in x and -5..10 in z.
            container.AddObject3D(TestModels.Cube("d", 20, 0, -5, 10));
            bb = container.UpdateBoundingBox();
            Assert.Equal(new[] { 0.0, 0, -5, 30, 10, 10 }, new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ });
            // a plain container among the children does not stop the boxes being cleared
            Container inner = new Container("i", "i");
            inner.AddObject3D(TestModels.Cube("e", 0, 0, 0, 1));
            container.AddContainer(new CPI.Container("plain", "plain"));
            container.AddContainer(inner);
            container.UpdateBoundingBox();
            container.ClearBoundingBox();
            Assert.Null(inner.BoundingBox);
            Assert.Null(container.BoundingBox);

            Object3D box = TestModels.Cube("b", 0, 0, 0, 1);
            foreach (Vertex v in box.VertexList)
            {
                // Scaling the unit cube's vertices gives a 20x10x5 box, which is then moved by
                // (3,4,2) and turned 30 degrees about z.
                v.X *= 20;
                v.Y *= 10;
                v.Z *= 5;
            }
            box.Transform(new Vector3(3, 4, 2), Math.PI / 6, Z);
            Container group = new Container("g", "g");
            group.AddObject3D(box);
            // For a container, UpdateOptOBB returns null until IsComposite is set.
            Assert.Null(group.UpdateOptOBB(0.001));
            group.IsComposite = true;
            foreach (OOBB obb in new[] { box.UpdateOptOBB(0.001), group.UpdateOptOBB(0.001) })
            {
                // The axis lengths are sorted because their order is not asserted. For the box and
                // its group, they match the edges 5, 10 and 20 whatever the rotation.
                double[] lengths = new[] { Length(obb.Axis1), Length(obb.Axis2), Length(obb.Axis3) }.OrderBy(l => l).ToArray();
                Assert.Equal(5, lengths[0], 2);
                Assert.Equal(10, lengths[1], 2);
                Assert.Equal(20, lengths[2], 2);
            }
            OOBBxy xy = box.UpdateOptOBBxy(0.001);
            // The xy box keeps z vertical: it starts at the translated bottom z = 2 and is 5 high.
            Assert.Equal(2, xy.Origin.Z, 6);
            Assert.Equal(5, xy.Height, 6);
            double c = Math.Cos(Math.PI / 6), sn = Math.Sin(Math.PI / 6);
            // The asserted volume is the axis-aligned box around the turned 20x10 footprint:
            // 20cos30 + 10sin30 ≈ 22.32 by 20sin30 + 10cos30 ≈ 18.66, times 5.
            Assert.Equal((20 * c + 10 * sn) * (20 * sn + 10 * c) * 5, box.CalcOBB(0, 0, 0).Volume, 3);
        }

        [Fact]
        public void VolumeOfSolidsAndTetrahedra()
        {
            Object3D cube = CubeSolid("c", 0, 0, 0, 10);
            Solid solid = cube.SolidList.Single();
            // Volume is signed by triangle orientation: swapping two corners of every triangle
            // flips all normals, so 1000 becomes -1000.
            Assert.Equal(1000, solid.CalculateVolume(), 6);
            foreach (Triangle t in solid.AllTriangles())
            {
                t.SwapPoints(1, 2);
            }
            Assert.Equal(-1000, solid.CalculateVolume(), 6);

            Tetrahedron tet = new Tetrahedron(new Vertex(0, 0, 0), new Vertex(6, 0, 0), new Vertex(0, 6, 0), new Vertex(0, 0, 6));
            // A corner tetrahedron with legs of 6 has volume 6·6·6/6 = 36.
            Assert.Equal(36, tet.Volume, 6);
        }

        [Fact]
        public void NormalsAreCheckedAndCorrected()
        {
            Object3D cube = CubeSolid("c", 0, 0, 0, 10);
            Assert.True(cube.CheckNormalDirection());
            Triangle flipped = cube.SolidList.Single().AllTriangles()[3];
            Vector3 normal = flipped.CalcNormal();
            // One triangle is flipped; after CorrectNormals its normal matches the saved one
            // again, a dot product of 1.
            flipped.SwapPoints(1, 2);
            cube.CorrectNormals();
            Assert.Equal(1, flipped.CalcNormal().DotProduct(normal), 6);

            foreach (Triangle t in cube.SolidList.Single().AllTriangles())
            {
                t.SwapPoints(1, 2);
            }
            // With every triangle flipped the check fails. Correction restores the orientation,
            // which also shows as the positive volume 1000.
            Assert.False(cube.CheckNormalDirection());
            cube.CorrectNormals();
            Assert.True(cube.CheckNormalDirection());
            Assert.Equal(1000, cube.SolidList.Single().CalculateVolume(), 6);
        }

        [Fact]
        public void OpeningIsCutOutOfAWall()
        {
            Object3D wall = WallWithOpening();
            // The six faces and 28 triangles come from WallWithOpening.
            Assert.Equal(6, wall.SolidList.Single().FacesCount);
            Assert.Equal(28, wall.AllTriangles().Count);

            // Making the cut copy leaves the wall itself at 28 triangles; the copy is checked in
            // the loop below.
            Object3D copy = wall.MergeCopyWithOpenings(null);
            Assert.Equal(28, wall.AllTriangles().Count);
            // With "o" in the set, the copy keeps all 28 triangles uncut.
            Assert.Equal(28, wall.MergeCopyWithOpenings(new HashSet<string> { "o" }).AllTriangles().Count);
            // With only "other" listed, the merge returns -4.
            Assert.Equal(-4, wall.MergeWithOpenings(new List<string> { "other" }));

            // The opening fills the whole middle cube, so its 8 outer triangles go (28 - 8 = 20).
            // The cut ends at x = 10 and x = 20 are closed by two triangles each, 24 in all, for
            // both the copy and the wall.
            Assert.Equal(0, wall.MergeWithOpenings());
            foreach (Object3D cut in new[] { copy, wall })
            {
                List<Triangle> all = cut.AllTriangles();
                Assert.Equal(24, all.Count);
                Assert.DoesNotContain(all, t => t.Center.X > 10 && t.Center.X < 20);
                Assert.Equal(4, all.Count(t => t.Points.All(p => p.X == 10 || p.X == 20)));
            }

            // a plain box of triangles has no face to take a door's reveal: nothing is cut, the box stays
            Object3D box = TestModels.Cube("b", 0, 0, 0, 30);
            Object3D door = TestModels.Cube("d", 10, 0, 0, 10);
            door.Negative = true;
            door.RefID = "b";
            Container boxContainer = new Container("k2", "k2");
            boxContainer.AddObject3D(box);
            boxContainer.AddObject3D(door);
            // The merge returns -2, and the vertex and triangle counts stay those of the plain
            // cube.
            Assert.Equal(-2, box.MergeWithOpenings());
            Assert.Equal(new[] { 8, 12 }, new[] { box.VerticesCount, box.AllTriangles().Count });
        }

        [Fact]
        public void ConsistencyOfPolygonsAndVertices()
        {
            Polygon square = Ring(0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0);
            square.UpdateTessellation();
            Assert.Equal(EPolygonConsistency.Ok, square.DoConsistencyCheck(0.001));
            square.GetPoint(2).Z = 1;
            // Lifting one corner makes the check report NotPlanar.
            Assert.Equal(EPolygonConsistency.NotPlanar, square.DoConsistencyCheck(0.001));
            square.RemoveFromTessellation(square.TessellationAsList.First());
            // The polygon is still bent, yet PointCountsDiffer is reported once one tessellation
            // triangle is removed, so that result takes precedence.
            Assert.Equal(EPolygonConsistency.PointCountsDiffer, square.DoConsistencyCheck(0.001));

            Polygon repeated = new Polygon(EPolylineType.Polygon);
            Vertex a = new Vertex(0, 0, 0), b = new Vertex(10, 0, 0);
            foreach (Vertex v in new[] { a, b, b, new Vertex(10, 10, 0), a })
            {
                repeated.AppendVertex(v);
            }
            // The repeated b makes a zero-length edge. The first call removes it and returns true,
            // leaving 4 points; a second call finds nothing to remove and returns false.
            Assert.True(repeated.CorrectDegeneratedEdges());
            Assert.Equal(4, repeated.PointsCount);
            Assert.False(repeated.CorrectDegeneratedEdges());

            Object3D obj = new Object3D("p", "p", CPI.Core.BaseUnit);
            obj.Add(Ring(0, 0, 0, 10, 0, 0, 10, 10, 0));
            // A three-corner ring closed by Ring counts as closed.
            Assert.False(obj.HasOpenPolygonsOrChains());
            Polygon open = Ring(0, 0, 5, 10, 0, 5, 10, 10, 5);
            open.RemovePointAt(3);
            obj.Add(open);
            // The ring whose closing point was removed makes the object report an open polygon.
            Assert.True(obj.HasOpenPolygonsOrChains());

            Object3D cube = TestModels.Cube("c", 0, 0, 0, 10);
            cube.ClearVertices();
            // After ClearVertices, UpdateVertices rebuilds the shared list from the triangles,
            // back to 8 corners.
            cube.UpdateVertices();
            Assert.Equal(8, cube.VerticesCount);
        }

        [Fact]
        public void CopiesKeepTextureCoordinatesOnTheirVertices()
        {
            Polygon square = Ring(0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0);
            Triangle half = new Triangle(square[0], square[1], square[2]);
            square.TextureCoords = new Dictionary<IVertex, TextureCoordinates>();
            half.TextureCoords = new Dictionary<IVertex, TextureCoordinates>();
            for (int i = 3; i >= 0; i--)
            {
                square.TextureCoords.Add(square[i], new TextureCoordinates { U = square[i].X, V = square[i].Y });
                if (i < 3)
                {
                    half.TextureCoords.Add(square[i], new TextureCoordinates { U = square[i].X, V = square[i].Y });
                }
            }
            // The copies must key their texture coordinates by their own vertices. U and V were
            // set to each vertex's X and Y, so a lookup through a copied vertex must return the
            // matching values.
            Polygon copy = new Polygon(square, false);
            Triangle halfCopy = new Triangle(half);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(new[] { copy[i].X, copy[i].Y }, new[] { copy.TextureCoords[copy[i]].U, copy.TextureCoords[copy[i]].V });
                if (i < 3)
                {
                    Assert.Equal(new[] { halfCopy[i].X, halfCopy[i].Y }, new[] { halfCopy.TextureCoords[halfCopy[i]].U, halfCopy.TextureCoords[halfCopy[i]].V });
                }
            }
        }

        [Fact]
        public void TransformAndNormalizeMoveEveryVertex()
        {
            Object3D cube = TestModels.Cube("c", 0, 0, 0, 10);
            // Turning 90 degrees about z maps x 0..10 to -10..0 and moves y to 0..10; adding 100
            // in x gives 90..100. Rounding hides the noise of cos(pi/2).
            cube.Transform(new Vector3(100, 0, 0), Math.PI / 2, Z);
            BoundingBox bb = cube.UpdateBoundingBox();
            Assert.Equal(new[] { 90.0, 0, 0, 100, 10, 10 }, new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ }.Select(d => Math.Round(d, 6)));
            Assert.Equal(8, cube.VerticesCount);

            AMatrix turn = new AMatrix(3);
            turn.CopyFrom(new double[,] { { 0, -1, 0 }, { 1, 0, 0 }, { 0, 0, 1 } });
            Object3D mm = TestModels.Cube("mm", 0, 0, 0, 10);
            // The mm cube of 10 becomes 1 in the base unit. The matrix ((0,-1,0),(1,0,0),(0,0,1))
            // turns it to x -1..0 and y 0..1, and the point lifts it to z 5..6.
            mm.NormalizeGeometry(Util.EUnit.mm, turn, new Point(0, 0, 5));
            bb = mm.UpdateBoundingBox();
            Assert.Equal(new[] { -1.0, 0, 5, 0, 1, 6 }, new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ }.Select(d => Math.Round(d, 6)));

            Object3D m = TestModels.Cube("m", 0, 0, 0, 1);
            // In the base unit nothing is scaled, so a cube of size 1 lands on the same box.
            m.NormalizeGeometry(CPI.Core.BaseUnit, turn, new Point(0, 0, 5));
            bb = m.UpdateBoundingBox();
            Assert.Equal(new[] { -1.0, 0, 5, 0, 1, 6 }, new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ }.Select(d => Math.Round(d, 6)));

            // moved by hand, a solid's triangles are found at their new place once the help data is reset
            Object3D solidCube = CubeSolid("s", 0, 0, 0, 10);
            Triangle first = solidCube.AllTriangles()[0];
            // The copy is shifted by 100 in x, so at first it differs from the solid's triangle.
            Triangle moved = new Triangle(first);
            foreach (Point p in moved.Points)
            {
                p.X += 100;
            }
            Assert.False(first.IsIdentical(moved));
            foreach (Vertex v in solidCube.VertexList)
            {
                v.X += 100;
            }
            // The solid's vertices were shifted too, but IsIdentical agrees only after
            // ResetGeometricHelpData clears data computed from the old positions.
            solidCube.ResetGeometricHelpData();
            Assert.True(first.IsIdentical(moved));
        }

        /// <summary>A cube of the given size in the given unit.</summary>
        private static Object3D CubeIn(string id, Util.EUnit unit, double size)
        {
            Object3D cube = new Object3D(id, id, unit);
            // The cube's numbers are taken in the new object's unit: 0.1 m, 100 mm and 10 in the
            // base unit are the same physical cube.
            cube.CopyGeometryFrom(TestModels.Cube(id, 0, 0, 0, size));
            return cube;
        }

        /// <summary>The object's bounding box in cm (as it is for an object with no unit), rounded.</summary>
        private static IEnumerable<double> BoxInCm(Object3D obj)
        {
            BoundingBox bb = obj.UpdateBoundingBox();
            // Scale converts the object's numbers to cm; an unknown unit is taken at scale 1, so
            // each test wall gives 0..10.
            return new[] { bb.minX, bb.minY, bb.minZ, bb.maxX, bb.maxY, bb.maxZ }.Select(d => Math.Round(d * (obj.Unit == Util.EUnit.unknown ? 1 : Util.Unit.Scale(obj.Unit)), 6));
        }

        [Fact]
        public void ReadingAppliesTheRootContainerTransformation()
        {
            string folder = TestModels.NewFolder();
            // Four walls, each the same 10 cm cube: in the base unit, in m, in mm and with no
            // unit.
            CpiObjects part = TestModels.Part("walls", new DateTime(2024, 1, 1), TestModels.Cube("wall-1", 0, 0, 0, 10), CubeIn("wall-m", Util.EUnit.m, 0.1), CubeIn("wall-mm", Util.EUnit.mm, 100), CubeIn("wall-none", Util.EUnit.unknown, 10));
            RootContainer root = part.ObjectSection.RootContainers.Cast<RootContainer>().Single();
            // With the root transformation applied, the turn of 90 degrees about z and the shift
            // of 100 in x put every wall at x 90..100, as in TransformAndNormalizeMoveEveryVertex.
            root.MatrixRotation = new double[,] { { 0, -1, 0 }, { 1, 0, 0 }, { 0, 0, 1 } };
            root.Translation = new double[] { 100, 0, 0 };
            TestModels.Write(part, folder, "walls.cpixml");

            foreach (bool transform in new[] { true, false })
            {
                Project project = new Project("tests");
                project.DoRootContainerTransformation = transform;
                project.ReadProjectFromXml(folder, null, new CpiXmlReader(new CpiModelFactory()));
                // SetUpCoreModels, run after reading, fills CoreModelCpiObject, where the walls
                // are then looked up by id.
                project.SetUpCoreModels(folder);
                // the translation is in the base unit, whatever unit each geometry is in; with no unit both are taken as they are
                foreach (string id in new[] { "wall-1", "wall-m", "wall-mm", "wall-none" })
                {
                    Object3D wall = (Object3D)project.CoreModelCpiObject.FindObject(id);
                    Assert.Equal(transform ? new[] { 90.0, 0, 0, 100, 10, 10 } : new[] { 0.0, 0, 0, 10, 10, 10 }, BoxInCm(wall));
                    Assert.Equal(8, wall.VerticesCount);
                }
            }
        }

        [Fact]
        public void LazyGeometryIsReadInTheObjectsUnit()
        {
            string folder = TestModels.NewFolder();
            string file = TestModels.Write(TestModels.Part("units", new DateTime(2024, 1, 1), CubeIn("cube-m", Util.EUnit.m, 2), CubeIn("cube-mm", Util.EUnit.mm, 30)), folder, "units.cpixml");
            Project project = new Project("tests");
            project.UseMergedModel = true;
            project.IndexedAccess = true;
            CpiXmlReaderBase reader = new CpiXmlReader(new CpiModelFactory());
            project.ReadProjectFromXml(folder, null, reader);
            project.SetUpCoreModels(folder);

            foreach (Object3D read in new[] { "cube-m", "cube-mm" }.Select(id => (Object3D)project.FindObject(id)))
            {
                // The new object has only the id and unit. ReadCpiGeometry fills it from the file
                // and must return true, and its box in cm must equal that of the object the
                // project read.
                Object3D lazy = new Object3D(read.ID, read.ID, read.Unit);
                Assert.True(project.ReadCpiGeometry(lazy, reader, file));
                Assert.Equal(BoxInCm(read), BoxInCm(lazy));
            }
        }

        [Fact]
        public void FacesAndOutlinesFromTriangles()
        {
            Object3D cube = TestModels.Cube("c", 0, 0, 0, 10);
            // The cube has no faces, yet GetTessellatedFaces groups its triangles into six sides
            // of two.
            Assert.Equal(6, cube.GetTessellatedFaces().Count);
            Assert.All(cube.GetTessellatedFaces(), f => Assert.Equal(2, f.Count));
            List<Face> faces = Object3D.CreateFacesByAngle(new HashSet<Triangle>(cube.TriangleList), Math.PI / 180);
            Assert.Equal(6, faces.Count);
            Assert.All(faces, f => Assert.Equal(EFaceShape.Plain, f.Shape));

            HashSet<Polygon> outlines = Polygon.CalculateBoundingPolygons(faces[0].TriangleList, Math.PI / 180);
            Polygon outline = outlines.Single();
            Assert.Equal(5, outline.PointsCount);
            // The outline of a 10x10 side has four corners plus the closing point, 5 points, and
            // an area of 100.
            Assert.Equal(100, outline.CalcArea(), 6);

            List<Polygon> surfaces = WallWithOpening().GetAllSurfaces(Math.PI / 180);
            Assert.Equal(6, surfaces.Count);
            // The wall's six surfaces are 2 ends of 10x10 and 4 long sides of 30x10: 200 + 1200 =
            // 1400.
            Assert.Equal(1400, surfaces.Sum(p => p.CalcArea()), 6);

            Object3D copy = TestModels.Cube("d", 0, 0, 0, 10);
            // The faces of an equal cube are used as the pattern, so the copy's triangles form six
            // faces of two.
            List<Face> compared = Object3D.CreateFacesByComparing(faces, new HashSet<Triangle>(copy.TriangleList));
            Assert.Equal(6, compared.Count);
            Assert.All(compared, f => Assert.Equal(2, f.TrianglesCount));

            // at a fork, a successor that leads nowhere is passed over for the one closing the ring
            Vertex a = new Vertex(0, 0, 0), b = new Vertex(10, 0, 0), d = new Vertex(10, 10, 0);
            Line ab = new Line(a, b), bd = new Line(b, d);
            List<Line> lines = new List<Line> { ab, new Line(b, new Vertex(20, 0, 0)), bd, new Line(d, a) };
            // From ab, point b has two successors. The line to (20,0,0) leads nowhere, while bd
            // continues to d and back to a, so bd is chosen.
            Assert.Same(bd, Line.FindCorrectSuccessor(ab, Line.CalculateEdgeGraph(lines)));
        }

        [Fact]
        public void CurvedFacesAreFoundAndCombined()
        {
            // a half cylinder of radius 10 and height 10 around the z-axis, in 12 segments
            HashSet<Triangle> mantle = new HashSet<Triangle>();
            for (int i = 0; i < 12; i++)
            {
                // Segment i spans i·15 to (i+1)·15 degrees, 0 to 180 in all, with two triangles
                // each, 24 triangles.
                double a = Math.PI * i / 12, b = Math.PI * (i + 1) / 12;
                Vertex a0 = new Vertex(10 * Math.Cos(a), 10 * Math.Sin(a), 0), b0 = new Vertex(10 * Math.Cos(b), 10 * Math.Sin(b), 0);
                Vertex a1 = new Vertex(a0.X, a0.Y, 10), b1 = new Vertex(b0.X, b0.Y, 10);
                mantle.Add(new Triangle(a0, b0, b1));
                mantle.Add(new Triangle(a0, b1, a1));
            }
            List<Triangle> triangles = mantle.ToList();
            // Neighbouring segments differ by 15 degrees, within the pi/6 limit, so the whole
            // mantle becomes one face, marked curved.
            Face curved = Object3D.CreateFacesByAngle(mantle, Math.PI / 6).Single();
            Assert.Equal(EFaceShape.Curved, curved.Shape);

            Face left = new Face(EFaceShape.Curved), right = new Face(EFaceShape.Curved);
            foreach (Triangle t in triangles)
            {
                (t.Center.X > 0 ? right : left).Add(t);
            }
            List<Face> pair = new List<Face> { left, right };
            // CombineCurvedFace returns one face and also shrinks the passed list to that single
            // face of 24 triangles.
            Assert.Single(Object3D.CombineCurvedFace(pair));
            Assert.Single(pair);
            Assert.Equal(24, pair[0].TrianglesCount);

            Object3D obj = CubeSolid("s", 0, 0, 0, 10);
            Assert.False(obj.HasCurvedElements());
            obj.SolidList.Single().Add(curved);
            // The curved mantle added to the solid is enough to make the object report curved
            // elements.
            Assert.True(obj.HasCurvedElements());
        }

        [Fact]
        public void CuboidAndSlopeChecks()
        {
            Object3D box = new Object3D("b", "b", CPI.Core.BaseUnit);
            Object3D obb = new Object3D("o", "o", CPI.Core.BaseUnit);
            foreach (Object3D o in new[] { box, obb })
            {
                o.Add(Ring(0, 0, 0, 0, 10, 0, 20, 10, 0, 20, 0, 0));
                o.Add(Ring(0, 0, 5, 20, 0, 5, 20, 10, 5, 0, 10, 5));
                o.Add(Ring(0, 0, 0, 20, 0, 0, 20, 0, 5, 0, 0, 5));
                o.Add(Ring(0, 10, 0, 0, 10, 5, 20, 10, 5, 20, 10, 0));
                o.Add(Ring(0, 0, 0, 0, 0, 5, 0, 10, 5, 0, 10, 0));
                o.Add(Ring(20, 0, 0, 20, 10, 0, 20, 10, 5, 20, 0, 5));
                // The six rectangles close a 20x10x5 box; TessellatePolygons turns them into
                // triangles.
                o.TessellatePolygons();
            }
            Assert.Equal(0, box.IsCuboidLike(obb, 0.001, 0.01));
            Object3D wedge = new Object3D("w", "w", CPI.Core.BaseUnit);
            wedge.Add(Ring(0, 0, 0, 0, 10, 0, 20, 10, 0, 20, 0, 0));
            wedge.Add(Ring(0, 0, 0, 20, 0, 0, 0, 0, 5));
            wedge.Add(Ring(0, 10, 0, 0, 10, 5, 20, 10, 0));
            wedge.Add(Ring(0, 0, 0, 0, 0, 5, 0, 10, 5, 0, 10, 0));
            wedge.Add(Ring(20, 0, 0, 20, 10, 0, 0, 10, 5, 0, 0, 5));
            wedge.TessellatePolygons();
            // The wedge has five faces with one sloped top, and gives 1 where the box gave 0; the
            // pyramid below gives -1.
            Assert.Equal(1, wedge.IsCuboidLike(obb, 0.001, 0.01));
            Object3D pyramid = new Object3D("p", "p", CPI.Core.BaseUnit);
            pyramid.Add(Ring(0, 0, 0, 0, 10, 0, 20, 10, 0, 20, 0, 0));
            pyramid.Add(Ring(0, 0, 0, 20, 0, 0, 10, 5, 5));
            pyramid.Add(Ring(20, 0, 0, 20, 10, 0, 10, 5, 5));
            pyramid.Add(Ring(20, 10, 0, 0, 10, 0, 10, 5, 5));
            pyramid.Add(Ring(0, 10, 0, 0, 0, 0, 10, 5, 5));
            pyramid.TessellatePolygons();
            Assert.Equal(-1, pyramid.IsCuboidLike(obb, 0.001, 0.01));
            // the same box with its polygons in a face of a solid
            Object3D faced = new Object3D("f", "f", CPI.Core.BaseUnit);
            Face side = new Face(EFaceShape.Plane);
            foreach (Polygon p in box.PolygonList)
            {
                side.Add(new Polygon(p, true));
            }
            Solid solid = new Solid();
            solid.Add(side);
            faced.Add(solid);
            // The same rectangles held in a face of a solid are still judged cuboid-like, 0.
            Assert.Equal(0, faced.IsCuboidLike(obb, 0.001, 0.01));

            box.UpdateOptOBB(0.001);
            box.UpdateOptOBBxy(0.001);
            // Both boxes are updated before CheckSlope. The flat box gives false, and the cube
            // turned 45 degrees about x gives true.
            Assert.False(box.CheckSlope(5));
            Object3D tilted = TestModels.Cube("t", 0, 0, 0, 10);
            tilted.Transform(null, Math.PI / 4, new Vector3(1, 0, 0));
            tilted.UpdateOptOBB(0.001);
            tilted.UpdateOptOBBxy(0.001);
            Assert.True(tilted.CheckSlope(5));

            // given a flat mesh again, the recomputed boxes follow the current geometry
            tilted.CopyGeometryFrom(TestModels.Cube("flat", 0, 0, 0, 10));
            // Both boxes are updated again after the new geometry so that CheckSlope works on the
            // current boxes.
            tilted.UpdateOptOBB(0.001);
            tilted.UpdateOptOBBxy(0.001);
            Assert.False(tilted.CheckSlope(5));
        }
    }
}
