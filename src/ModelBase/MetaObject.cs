/*
 * Holds a string id, either freshly created or supplied, that ChangeId can replace later. The
 * object passed to the constructors is not stored.
 */
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.ModelBase {
    public class MetaObject {
        public MetaObject(object obj) {
            _id = Util.Common.CreateID();
        }

        public MetaObject(object obj, string id) {
            _id = id;
        }

        private string _id;
        public string ID {
            get { return _id; }
        }

        public void ChangeId(string newId) {
            _id = newId;
        }
    }
}
