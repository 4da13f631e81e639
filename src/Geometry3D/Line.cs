/*
 * Represents a segment between two vertices and builds a directed graph of segments so they can be
 * followed into closed loops. CalculateEdgeGraph links a line to every line that starts where it
 * ends. FindCorrectSuccessor then picks, among several such links, the one whose walked chain
 * reaches the given line, removing graph edges as chains close. PointA/PointB and VertexA/VertexB
 * read and write the same two fields, one pair as interface and one as Vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.GraphTheory;

namespace QuariNex.Components.Model.Geometry3D
{
    public class Line : ILine
    {
        private Vertex _pointA;
        public Line(IVertex pointA, IVertex pointB)
        {
            // The as casts store null for a vertex that is not a Vertex.
            this._pointA = pointA as Vertex;
            this._pointB = pointB as Vertex;
        }

        public bool IsEqual(Model.Geometry3D.Line ll)
        {
            // Compares endpoints within Eps.Point in either direction, so a line from (0,0,0) to
            // (1,0,0) equals one from (1,0,0) to (0,0,0).
            if (this.VertexA.IsEqual(ll.VertexA, Eps.Point) && this.VertexB.IsEqual(ll.VertexB, Eps.Point) || 
                this.VertexA.IsEqual(ll.VertexB, Eps.Point) && this.VertexB.IsEqual(ll.VertexA, Eps.Point))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IsIdentical means Linereferences are the same. Lines can be antiparallel, but identical!
        /// </summary>
        /// <param name="ll"></param>
        /// <returns></returns>
        public bool IsIdentical(Model.Geometry3D.Line ll)
        {
            // == on IVertex compares references, so two distinct vertex objects at the same
            // coordinates do not count.
            if (this.PointA == ll.PointA || this.PointA == ll.PointB)
                if (this.PointB == ll.PointA || this.PointB == ll.PointB)
                    return true;
            return false;
        }

        public IVertex PointA
        {
            get { return _pointA; }
            set { _pointA = value as Vertex; }
        }
        public IVertex PointB
        {
            get { return _pointB; }
            set { _pointB = value as Vertex; }
        }

        private Vertex _pointB;
        public Line()
        {
        }
        public Vertex VertexA
        {
            get { return _pointA; }
            set { _pointA = value; }
        }

        public Vertex VertexB
        {
            get { return _pointB; }
            set { _pointB = value; }
        }

        public static Graph<Line, bool> CalculateEdgeGraph(List<Line> edges)
        {
            Graph<Line, bool> edgeGraph = new Graph<Line, bool>();
            foreach (Line edge1 in edges)
            {
                foreach (Line edge2 in edges)
                {
                    // Tests all n² ordered pairs, a line with itself included, and links edge1 to
                    // edge2 when edge1's end Equals edge2's start; for lines P→Q and Q→R only the
                    // link from the first to the second is made.
                    if (edge1.PointB.Equals(edge2.PointA))
                    {
                        edgeGraph.CreateEdge(edge1, edge2, true);
                    }
                }
            }
            return edgeGraph;
        }

        public static Line FindCorrectSuccessor(Line l, Graph<Line, bool> graph)
        {
            QSList<Line> successors = graph.Successors(l);
            // No successor gives null, and a single one is returned without any search.
            if (successors.Count == 0)
            {
                return null;
            }
            else if (successors.Count == 1)
            {
                return successors.First();
            }

            List<List<Line>> lstOfPolygonCandidates = new List<List<Line>>();

            // visited is shared by all branches, so a line taken by an earlier branch cannot
            // appear in a later one.
            HashSet<Line> visited = new HashSet<Line>();

            foreach (var successor in successors)
            {
                // Every branch gets a candidate list, even one abandoned below, so the final
                // search sees it.
                lstOfPolygonCandidates.Add(new List<Line>());
                List<Line> polygonCandidate = lstOfPolygonCandidates.ElementAt(lstOfPolygonCandidates.Count - 1);
                polygonCandidate.Add(successor);
                visited.Add(successor);

                Line nextNonVisitedSuccessor = FindNonVisitedSuccessor(successor, graph, visited);
                // A branch with no unvisited continuation is given up, and the next successor is
                // tried.
                if (nextNonVisitedSuccessor == null) { continue; }
                else { visited.Add(nextNonVisitedSuccessor); }

                // Walks unvisited successors until the chain closes, meaning its first line's
                // PointA Equals its last line's PointB, or until no unvisited successor remains.
                while (!polygonCandidate[0].PointA.Equals(polygonCandidate[polygonCandidate.Count - 1].PointB))
                {
                    polygonCandidate.Add(nextNonVisitedSuccessor);

                    if (polygonCandidate[0].PointA.Equals(polygonCandidate[polygonCandidate.Count - 1].PointB))
                    {
                        // When the chain closes, then for each successor of the closing line other
                        // than this branch's start, that edge and the edge from l to this branch's
                        // start are removed, unless the closing line is l itself; this changes the
                        // caller's graph.
                        QSList<Line> connectedLinesOfLastPolygonMember = graph.Successors(polygonCandidate[polygonCandidate.Count - 1]);

                        foreach (var item in connectedLinesOfLastPolygonMember)
                        {
                            if ((!item.Equals(successor)) && (!polygonCandidate[polygonCandidate.Count - 1].Equals(l)))
                            {
                                graph.RemoveEdge(polygonCandidate[polygonCandidate.Count - 1], item);
                                graph.RemoveEdge(l, successor);
                            }
                        }
                        break;
                    }
                    else
                    {
                        nextNonVisitedSuccessor = FindNonVisitedSuccessor(nextNonVisitedSuccessor, graph, visited);
                        if (nextNonVisitedSuccessor == null) break;
                        else
                            visited.Add(nextNonVisitedSuccessor);
                    }
                }
            }
            // Returns the first successor, in candidate order, whose candidate chain also contains
            // l; null when no chain reached l.
            foreach (var polygonCandidate in lstOfPolygonCandidates)
            {
                foreach (var successor in successors)
                {
                    if (polygonCandidate.Contains(successor))
                    {
                        if (polygonCandidate.Contains(l))
                        {
                            return successor;
                        }
                    }
                }
            }


            return null;
        }

        private static Line FindNonVisitedSuccessor(Line l, Graph<Line, bool> graph, HashSet<Line> visited)
        {
            // Returns the first successor in the graph's order that is not yet visited, or null;
            // it does not mark it, so the caller adds it to visited.
            QSList<Line> successors = graph.Successors(l);
            if (successors.Count > 0)
            {
                foreach (var successor in successors)
                {
                    if (!visited.Contains(successor))
                    {
                        return successor;
                    }
                }
            }
            return null;
        }
    }
}
