/*
 * A CPI object carrying an ID and a Z value.
 */
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Topology
{
    public class HRef : QuariNex.Components.Model.CPI.CpiObject, IHRef
    {
        private double _z;

        public HRef(string id) : base(id, "") { }
        public HRef() { }

        public HRef(IInitializer initializer)
            : base(initializer.Id, initializer.Name)
        {
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        public override bool IsValid(ValidationContext context)
        {
            // Only the ID is checked, with a length of 128; the base validation and Z are not
            // used.
            return CPI.CpiValidator.ValidateProperty(this, "ID", ID, 128, false, context);
        }
    }
}
