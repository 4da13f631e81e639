/*
 * Named 2D mesh that holds its vertices in a Hashtable and its triangles in a list, with a
 * bounding box that is recomputed only when updateBoundingbox is called.
 */
using System.Collections;
using System.Collections.Generic;
using QuariNex.Components.Model.ModelBase;

namespace QuariNex.Components.Model.Geometry2D
{
    public class Mesh : IObject
    {
        private string _name;
        private MetaObject _metaObj;
        /// <summary>
        /// updateBoundingbox casts every value to Vertex, so each value must be a Vertex; the keys
        /// are not used there.
        /// </summary>
        public Hashtable vertices = new Hashtable();
        public List<Triangle> triangles = new List<Triangle>();
        private QuariNex.Components.Util.Geometry2D.BoundingBox _bbox = new QuariNex.Components.Util.Geometry2D.BoundingBox();

        public Mesh(string name)
        {
            _metaObj = new MetaObject(this);
            _name = name;
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public QuariNex.Components.Util.Geometry2D.BoundingBox BoundingBox
        {
            get { return _bbox; }
        }

        /// <summary>
        /// Reinitialises the box and then grows it by each vertex's X and Y; triangles play no
        /// part. Call it after the vertices change, because nothing else here refreshes _bbox.
        /// </summary>
        public void updateBoundingbox()
        {
            _bbox.Init();
            foreach (DictionaryEntry entry in vertices)
            {
                Vertex vertex = (Vertex)entry.Value;
                _bbox.Add(vertex.X, vertex.Y);
            }
        }

        public MetaObject MetaObject
        {
            get { return _metaObj; }
        }
    }
}
