using System.Collections.Generic;

namespace QuariNex.Components.Util.GraphTheory
{
    /// <summary>
    /// Directed graph with data on each edge; at most one edge from a vertex to another. Vertices
    /// are compared with their default equality and keep their successors in insertion order.
    /// </summary>
    public class Graph<TVertex, TEdge>
    {
        private class Node
        {
            public readonly List<KeyValuePair<TVertex, TEdge>> Out = new List<KeyValuePair<TVertex, TEdge>>();
            public readonly List<TVertex> In = new List<TVertex>();
        }

        private readonly Dictionary<TVertex, Node> _nodes = new Dictionary<TVertex, Node>();
        private static readonly EqualityComparer<TVertex> _cmp = EqualityComparer<TVertex>.Default;

        /// <summary>
        /// Creates the edge a -> b with data (adding missing vertices); an existing edge a -> b
        /// gets the new data.
        /// </summary>
        public void CreateEdge(TVertex a, TVertex b, TEdge data)
        {
            Node from = GetOrAdd(a);
            Node to = GetOrAdd(b);
            int i = IndexOf(from.Out, b);
            if (i >= 0)
            {
                from.Out[i] = new KeyValuePair<TVertex, TEdge>(b, data);
                return;
            }
            from.Out.Add(new KeyValuePair<TVertex, TEdge>(b, data));
            to.In.Add(a);
        }

        /// <summary>Removes the edge a -> b if it exists; the vertices stay.</summary>
        public void RemoveEdge(TVertex a, TVertex b)
        {
            Node from;
            Node to;
            if (!_nodes.TryGetValue(a, out from) || !_nodes.TryGetValue(b, out to))
            {
                return;
            }
            int i = IndexOf(from.Out, b);
            if (i >= 0)
            {
                from.Out.RemoveAt(i);
                to.In.Remove(a);
            }
        }

        /// <summary>Removes vertex v with all its incoming and outgoing edges.</summary>
        public void RemoveVertex(TVertex v)
        {
            Node node;
            if (!_nodes.TryGetValue(v, out node))
            {
                return;
            }
            foreach (KeyValuePair<TVertex, TEdge> e in node.Out)
            {
                _nodes[e.Key].In.RemoveAll(p => _cmp.Equals(p, v));
            }
            foreach (TVertex p in node.In)
            {
                _nodes[p].Out.RemoveAll(e => _cmp.Equals(e.Key, v));
            }
            _nodes.Remove(v);
        }

        /// <summary>
        /// New list of the targets of v's outgoing edges in creation order (empty for an unknown
        /// vertex); changing the graph afterwards does not change the list.
        /// </summary>
        public QSList<TVertex> Successors(TVertex v)
        {
            QSList<TVertex> result = new QSList<TVertex>();
            Node node;
            if (_nodes.TryGetValue(v, out node))
            {
                foreach (KeyValuePair<TVertex, TEdge> e in node.Out)
                {
                    result.Add(e.Key);
                }
            }
            return result;
        }

        private Node GetOrAdd(TVertex v)
        {
            Node node;
            if (!_nodes.TryGetValue(v, out node))
            {
                node = new Node();
                _nodes.Add(v, node);
            }
            return node;
        }

        private static int IndexOf(List<KeyValuePair<TVertex, TEdge>> edges, TVertex target)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                if (_cmp.Equals(edges[i].Key, target))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
