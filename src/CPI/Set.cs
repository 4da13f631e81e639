using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using Model = QuariNex.Components.Model;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.WbsSection;
using QuariNex.Components.Model.ModelBase;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.CPI {
    /// <summary>
    /// Base for sets whose elements are identified by ID; subclasses decide how the elements are
    /// stored.
    /// </summary>
    public abstract class Set : CpiObject, ISet {

        public Set(IInitializer initObj) : base(initObj.Id, initObj.Name) { }
        public Set(string ID, string name) : base(ID, name) { }

        /// <summary>
        /// Gets an identifier for ContentType of the set elements.
        /// </summary>
        public string ContentType { get; set; }

        #region ElementCollection
        /// <summary>
        /// Gets the element ids as enumerator.
        /// </summary>
        public abstract IEnumerable<string> ElementIDs { get; }

        /// <summary>
        /// Gets the element ids count.
        /// </summary>
        public abstract int ElementIDsCount { get; }

        /// <summary>
        /// Gets the elements as enumerator.
        /// </summary>
        public abstract IEnumerable<ICpiObject> ElementList { get; }

        /// <summary>
        /// Gets the elements count.
        /// </summary>
        public abstract int ElementListCount { get; }

        #endregion

        #region IValidable
        public override bool IsValid(ValidationContext context) {
            bool allValid = base.IsValid(context, 255);

            // ContentType is limited to 20 characters; the false flag differs from the true used
            // for other properties here.
            allValid &= CpiValidator.ValidateProperty(this, "ContentType", ContentType, 20, false, context);

            return allValid;
        }
        #endregion
    }
}
