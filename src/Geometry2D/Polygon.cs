/*
 * Adapts the utility 2D polygon to the IPolygon2D interface by deriving from it. Size reports the
 * vertex count straight from the inherited Count, so it always follows whatever vertices the base
 * polygon currently holds and needs no separate store here.
 */
using System;
using System.Collections.Generic;
using QuariNex.Components.Util.Geometry2D;

namespace QuariNex.Components.Model.Geometry2D
{
    public class Polygon : QuariNex.Components.Util.Geometry2D.Polygon, QuariNex.Components.CPI.IPolygon2D
    {
        #region IPolygon2D Member

        /// <summary>
        /// Returns the number of vertices of the polygon
        /// </summary>
        public int Size
        {
            get { return this.Count; }
        }

        public IEnumerable<QuariNex.Components.CPI.ITriangle2D> Tessellation
        {
            get { throw new NotImplementedException(); }
        }

        public QuariNex.Components.CPI.IVertex2D Vertex(int index)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<QuariNex.Components.CPI.IVertex2D> Vertices
        {
            get { throw new NotImplementedException(); }
        }

        public void AddTriangle(QuariNex.Components.CPI.ITriangle2D t)
        {
            throw new NotImplementedException();
        }

        public void AppendVertex(QuariNex.Components.CPI.IVertex2D v)
        {
            throw new NotImplementedException();
        }
        #endregion

    }
}
