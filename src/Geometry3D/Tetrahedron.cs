/*
 * Holds four vertices of a tetrahedron and computes its volume from them.
 */
using System;
using System.Collections.Generic;

using QuariNex.Components.Util;
using QuariNex.Components.Util.VMP;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Geometry3D
{    public class Tetrahedron : ITetrahedron        
    {
        List<IVertex> _vertices = new System.Collections.Generic.List<IVertex>(4);

        #region Constructors
        public Tetrahedron()
        {
            for (int i = 0; i < 4; i++)
            {
                _vertices.Add(new Vertex());
            }
        }

        public Tetrahedron(Vertex v1, Vertex v2, Vertex v3, Vertex v4)
        {
            _vertices.Add(v1);
            _vertices.Add(v2);
            _vertices.Add(v3);
            _vertices.Add(v4);
        }
        #endregion

        /// <summary>
        /// The rows are the edges v0-v1, v1-v2 and v2-v3; row operations turn them into the edges
        /// from v0, up to sign, so the absolute determinant over six is the volume. Example:
        /// (0,0,0),(1,0,0),(0,1,0),(0,0,1) gives rows (-1,0,0),(1,-1,0),(0,1,-1), determinant -1,
        /// volume 1/6.
        /// </summary>
        public double Volume
        {
            get
            {
                double volume;
                AMatrix A = new AMatrix(3);
                int j = 0;

                for (j = 0; j < 3; j++)
                {
                    A[0, j] = _vertices[0][j] - _vertices[1][j];
                    A[1, j] = _vertices[1][j] - _vertices[2][j];
                    A[2, j] = _vertices[2][j] - _vertices[3][j];
                }
                double nDetA = Math.Abs(A.Determinant);
                volume = nDetA / 6D;
                return volume;
            }
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy.
        /// </summary>
        public IEnumerable<IVertex> Vertices
        {
            get { return _vertices; }
        }

    }
}
