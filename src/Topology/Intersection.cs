using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.Topology
{
    /// <summary>
    /// Identity of class is given by pair of references into hosting container (Pair)
    /// </summary>
    public class Intersection : Pair, IIntersection
    {
        public Intersection(string L, string R)
            : base(L, R)
        {
        }

        public Intersection()
            : base()
        {
        }
    }
}
