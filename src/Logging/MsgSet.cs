/*
 * Message set that refers to another set through RefSet. Neither constructor assigns RefSet, so it
 * starts null, and its validity rests entirely on CpiValidator checking that one property.
 */
using System.Collections.Generic;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Logging
{
    public class MsgSet : IMsgSet
    {
        public MsgSet(IInitializer initializer)
        {
        }

        public MsgSet()
        {
        }

        #region IMsgSet Members

        public ISet RefSet
        {
            get;
            set;
        }

        #endregion

        #region IObject Members

        public bool IsValid(ValidationContext context)
        {
            return CpiValidator.ValidateProperty(this, "RefSet", this.RefSet, false, context);
        }

        #endregion
    }
}
