/*
 * Base for 2D objects, with a parent container and a reference id. The unit is fixed at
 * construction because its setter is private. Validation adds a RefID property check to the base
 * checks.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Geometry2D
{
    public partial class Object2D : CpiObject, IObject2D
    {
        /// <summary>
        /// The unit is assigned only here, so every object keeps the unit it was built with.
        /// </summary>
        public Object2D(string id, string name, EUnit u): base(id, name)
        {
            Unit = u;
        }

        /// <summary>
        /// The unit the object was created in.
        /// </summary>
        public EUnit Unit { get; private set; }

        #region IOBject2D Members

        public IContainer Parent { get; set; }

        public string RefID { get; set; }

        #endregion

        #region IPersistence Members

        public override bool IsValid(ValidationContext context)
        {
            bool bIsValid = base.IsValid(context);
            bIsValid &= CpiValidator.ValidateProperty(this, "RefID", this.RefID, 128, true, context);
            return bIsValid;
        }

        #endregion
    }
}
