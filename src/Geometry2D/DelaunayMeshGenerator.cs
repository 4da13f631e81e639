namespace QuariNex.Components.Model.Geometry2D
{
  using System;
  using System.Collections.Generic;

  using QuariNex.Components.Util;
  using QuariNex.Components.Util.Geometry2D;
  using QuariNex.Components.Localization.Properties;

  /// <summary>
  /// Triangulierung per 'Delaunay'-Ansatz
  /// Siehe <see cref="http://de.wikipedia.org/wiki/Dreiangulierungsalgorithmen"/>
  /// </summary>
  public class DelaunayMeshGenerator
  {
    private IProgressAdapter _progress;
    public IProgressAdapter Progress
    {
      get { return _progress; }
      set { _progress = value; }
    }

    private BoundingBox _globalBBox = new BoundingBox();
    private BoundingBox _tmpBBox = new BoundingBox();
    private List<Vertex> _activeVertices;
    private List<Edge> _activeEdges;
    private double _u_alt;

    public DelaunayMeshGenerator()
    {
    }

    /// <summary>
    /// Erzeugt unten angegebenes Netz.
    /// </summary>
    public Mesh Generate(string name, DelaunayInput dinput, out string errorMsg)
    {
      Mesh result = new Mesh(name);

      // Hilfsvariablen vorbelegen
      Init(dinput);

      // Boundary edges become the front. Each pass takes the last one, so the front is worked like
      // a stack.
      _activeEdges = new List<Edge>(dinput.edges);  // active boundary edges
      // Every vertex starts as a candidate. A vertex leaves the list only when its grad falls to
      // zero after it has been used.
      _activeVertices = new List<Vertex>(dinput.vertices.Count);
      Vertex v;
      foreach (System.Collections.DictionaryEntry de in dinput.vertices)
      {
        v = (Vertex)de.Value;
        _activeVertices.Add(v);
        result.vertices.Add(v.MetaObject.ID, v);
      }
      Vertex vertMin = null;


      // main loop:
      while (_activeEdges.Count > 0)
      {
        // process active edge
        int aidx = _activeEdges.Count - 1;
        Edge edge = _activeEdges[aidx];
        _activeEdges.RemoveAt(aidx);
        // grad counts the active edges that touch a vertex. It goes down here because the edge
        // leaves the front.
        edge.vertexA.grad--;
        edge.vertexB.grad--;

        // find all points inside voroni-triangle 
        _tmpBBox.CopyFrom(_globalBBox);
        vertMin = null;
        // Reset for each edge, so that IsVoronoiTriangle takes the first passing vertex and then
        // only ones with a smaller u.
        _u_alt = double.MaxValue;
        // The search box shrinks inside the loop, so later vertices are tested against a tighter
        // box. The last vertex to pass all checks wins.
        for (int j = 0; j < _activeVertices.Count; j++)
        {
          Vertex v_test = _activeVertices[j];
          if (v_test != edge.vertexA && v_test != edge.vertexB &&                             // v_test is not vertex of edge
            _tmpBBox.IsInside(v_test.X, v_test.Y) &&                                          // point is inside boundingbox
            Util.Geometry2D.Common.Area(edge.vertexA, edge.vertexB, v_test) > 1e-08 &&                        // edge and point are not on line
            !TestIntersection(v_test, edge.vertexA) && !TestIntersection(edge.vertexB, v_test) &&   // new edges don't intersect other edges
            IsVoronoiTriangle(edge, v_test))                                                  // test if triangle is valid voroni-triangle
            vertMin = v_test;
        }

        // all processed?
        if (vertMin != null)
        {
          // create new triangle
          result.triangles.Add(CreateTriangle(edge, vertMin));
        }
        else
        {
          // stop because of error
          errorMsg = Properties.Resources.Components_TXT_TessellationError;
          // No vertex could close the edge. The mesh built so far is returned together with the
          // error text.
          return result;
        }
      }
      errorMsg = null;
      return result;
    }

    /// <summary>
    /// Prüft ob bereits vorhandene Kante im Zielnetz den beiden Vertices kreuzt
    /// </summary>
    private bool TestIntersection(Vertex v1, Vertex v2)
    {
      Edge edge_test;
      Line lineA = new Line(v1.X, v1.Y, v2.X, v2.Y);
      Line lineB = new Line()
      {
        PointA = new Point(),
        PointB = new Point()
      };
      // Only edges on the active front are checked. Edges that share an end with the new segment
      // are skipped, since touching at a shared vertex is allowed.
      for (int i = 0; i < _activeEdges.Count; i++)
      {
        edge_test = _activeEdges[i];
        if (edge_test.vertexA != v1 && edge_test.vertexB != v1 &&
          edge_test.vertexA != v2 && edge_test.vertexB != v2)
        {
          lineB.PointA.X = edge_test.vertexA.X;
          lineB.PointA.Y = edge_test.vertexA.Y;
          lineB.PointB.X = edge_test.vertexB.X;
          lineB.PointB.Y = edge_test.vertexB.Y;
          if (Util.Geometry2D.Common.Intersection(lineA, lineB))
            return true;
        }
      }
      return false;
    }

    private bool IsVoronoiTriangle(Edge edge, Vertex v)
    {
      double[] normal = new double[2];
      double u, xx, yy, dx, dy, d;

      // get edge points (Voroni-triangle is defined by 1 edge and 1 vertex)
      double ax = edge.vertexA.X;
      double ay = edge.vertexA.Y;
      double bx = edge.vertexB.X;
      double by = edge.vertexB.Y;
      double cx = v.X;
      double cy = v.Y;

      // calc voronoi-triangle circle-point
      double abl = Math.Sqrt((bx - ax) * (bx - ax) + (by - ay) * (by - ay));
      normal[0] = -(by - ay) / abl;
      normal[1] = (bx - ax) / abl;

      // u is the signed offset of the circumcentre from the midpoint of the edge, along the unit
      // normal. For example, with A(0,0), B(2,0) and C(1,1), the normal is (0,1) and u = ((-1)(1)
      // + (1)(1)) / (2·1) = 0, so the centre is (1,0).
      u = ((cx - bx) * (cx - ax) + (cy - by) * (cy - ay)) / (2 * (normal[0] * (cx - ax) + normal[1] * (cy - ay)));

      // is this point a better canditate to complete voronoi-triangle?
      if (_u_alt > u)
      {
        _u_alt = u;

        // calc bounding-box for virtual voroni-triangle
        xx = 0.5 * (ax + bx) + _u_alt * normal[0];
        yy = 0.5 * (ay + by) + _u_alt * normal[1];
        dx = xx - ax;
        dy = yy - ay;
        d = Math.Sqrt(dx * dx + dy * dy);
        _tmpBBox.MinX = xx - d;
        _tmpBBox.MaxX = xx + d;
        _tmpBBox.MinY = yy - d;
        _tmpBBox.MaxY = yy + d;

        return true;
      }

      return false;
    }

    private Triangle CreateTriangle(Edge basisedge, Vertex vertex)
    {
      Edge edge;
      Edge[] neighborEdges = new Edge[2];
      vertex.used = true;
      neighborEdges[0] = neighborEdges[1] = null;

      for (int i = 0; i < _activeEdges.Count; i++)
      {
        edge = _activeEdges[i];
        // An edge joining the new vertex to A is already on the front, so the triangle closes it
        // instead of creating a duplicate.
        if (edge.CheckPoints(vertex, basisedge.vertexA))
        {
          neighborEdges[0] = edge;
          Vertex v = edge.vertexA;
          v.grad--;
          Vertex v2 = edge.vertexB;
          v2.grad--;
          // A vertex is dropped from the candidates only once no active edge uses it.
          if (v.grad == 0 && v.used) _activeVertices.Remove(v);
          if (v2.grad == 0 && v2.used) _activeVertices.Remove(v2);
        }

        if (edge.CheckPoints(basisedge.vertexB, vertex))
        {
          neighborEdges[1] = edge;
          Vertex v = edge.vertexA;
          v.grad--;
          Vertex v2 = edge.vertexB;
          v2.grad--;
          if (v.grad == 0 && v.used) _activeVertices.Remove(v);
          if (v2.grad == 0 && v2.used) _activeVertices.Remove(v2);
        }

        if (neighborEdges[0] != null && neighborEdges[1] != null) break;              // only two neighbor edges possible
      }

      // Each new front edge adds one to the grad of both of its ends, matching the decrements made
      // when edges are removed.
      if (neighborEdges[0] == null)
      {
        // create new active edge A - new point
        neighborEdges[0] = new Edge(basisedge.vertexA, vertex);
        vertex.grad++;
        basisedge.vertexA.grad++;
        _activeEdges.Add(neighborEdges[0]);
      }
      else
      {
        // kick out active edge A - new point
        _activeEdges.Remove(neighborEdges[0]);
      }
      if (neighborEdges[1] == null)
      {
        // create new active edge - point B
        neighborEdges[1] = new Edge(vertex, basisedge.vertexB);
        vertex.grad++;
        basisedge.vertexB.grad++;
        _activeEdges.Add(neighborEdges[1]);
      }
      else
      {
        // kick out active edge - p2
        _activeEdges.Remove(neighborEdges[1]);
      }

      // create new tiangle
      return new Triangle(basisedge.vertexA, basisedge.vertexB, vertex);
    }

    private void Init(DelaunayInput input)
    {
      _globalBBox.Init();
      Vertex v;
      foreach (System.Collections.DictionaryEntry p in input.vertices)
      {
        v = (Vertex)p.Value;
        // grad and used are reset on every vertex first, so that counts from an earlier run do not
        // leak in.
        v.grad = 0;           // gradient zurueck setzen
        v.used = false;
        _globalBBox.Add(v.X, v.Y);
      }

      Vertex p1;
      foreach (Edge e in input.edges)
      {
        // Each boundary edge adds one to the grad of both its points, and those points are marked
        // used from the start.
        p1 = (Vertex)e.Point(0);
        p1.grad++;
        p1.used = true;         // used zurueck setzen
        p1 = (Vertex)e.Point(1);
        p1.grad++;
        p1.used = true;         // used zurueck setzen
      }
    }
  }
}
