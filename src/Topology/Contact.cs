/*
 * Subtype of Pair with no members of its own, where the constructors that take no identifiers
 * leave both as empty strings through Pair's default constructor.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.Topology;

namespace QuariNex.Components.Model.Topology
{
    public class Contact : Pair, IContact {
        public Contact(string L,string R):base(L,R) {
        }

        public Contact(IInitializer initObj) {
            
        }

        public Contact() {
        }

    }
}
