/*
 * Reference to a set by its ID string, with no other state. It is valid when CpiValidator accepts
 * RefID with the arguments 128 and false passed in IsValid.
 */
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.Sim4DSection
{
    using Common = QuariNex.Components.CPI.Common;

    public class SetRef : ISetRef
    {
        private string _refID;

        public string RefID
        {
            get { return _refID; }
            set { _refID = value; }
        }

        public SetRef()
        {
        }

        #region "ctor"

        public SetRef(string refID)
        {
            _refID = refID;
        }

        #endregion

        #region "IObject"

        public bool IsValid(ValidationContext context)
        {
            return CpiValidator.ValidateProperty(this, "RefID", this.RefID, 128, false, context);
        }

        #endregion
    }
}
