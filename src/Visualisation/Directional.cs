/*
 * Holds a direction vertex. The setter copies into the held vertex, while the first constructor
 * stores the caller's vertex itself, so both share it.
 */
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Visualisation {
    public class Directional : IDirectional {
        public Directional(Geometry3D.Vertex dir) {
            _dir = dir;
        }

        public Directional() {
            _dir = new Geometry3D.Vertex();
        }

        private Geometry3D.Vertex _dir;

        public IVector3D Dir {
            get { return _dir; }
            set { _dir.CopyFrom(value); }
        }
    }
}
