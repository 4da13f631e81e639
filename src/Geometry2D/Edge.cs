using QuariNex.Components.Model.ModelBase;
using QuariNex.Components.Util.Geometry2D;

namespace QuariNex.Components.Model.Geometry2D
{
    /// <summary>
    /// Модельный класс описывающий 2д ребро (линия с двумя вершинами)
    /// </summary>
    public class Edge : Line, IObject
    {
        /// <summary>
        /// Для создания модельных объектов
        /// </summary>
        private MetaObject _metaObj;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="v1"> одна вершина</param>
        /// <param name="v2"> другая вершина</param>
        public Edge(Vertex v1, Vertex v2)
            : base(v1, v2)
        {
            // Each edge owns its own metadata object built around itself, so the metadata lives
            // exactly as long as the edge.
            _metaObj = new MetaObject(this);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="v1">одна вершина</param>
        /// <param name="v2">другая вершина</param>
        public Edge(string id, Vertex v1, Vertex v2)
            : base(v1, v2)
        {
            // This constructor passes an explicit identifier to the metadata, while the other lets
            // the metadata object choose its own.
            _metaObj = new MetaObject(this, id);
        }



        /// <summary>
        /// первая вершина ребра
        /// </summary>
        public Vertex vertexA
        {
            get
            {
                // The cast assumes the base line stores the vertices given to the constructor;
                // index 0 is the first of them and index 1 the second.
                return (Vertex)Point(0);
            }
        }
        /// <summary>
        /// вторая вершина ребра
        /// </summary>
        public Vertex vertexB
        {
            get
            {
                return (Vertex)Point(1);
            }
        }

        public MetaObject MetaObject
        {
            get { return _metaObj; }
        }
    }
}
