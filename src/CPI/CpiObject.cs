using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.ModelBase;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// @class CpiObject
    /// An object that represents an element in the CPI Data model.
    /// </summary>
    public abstract class CpiObject : CpiPersistence, IObject, ICpiObject
    {
        #region IObject Members

        private MetaObject _metaObject;

        /// <summary>
        /// The id is held by the meta object, not by this class; the name is set after it.
        /// </summary>
        public CpiObject(string id, string name)
        {
            _metaObject = new MetaObject(this, id);
            Name = name;
        }

        /// <summary>
        /// This constructor passes no id, so ID comes entirely from what MetaObject does without
        /// one.
        /// </summary>
        public CpiObject()
        {
            _metaObject = new MetaObject(this);
        }

        /// <summary>
        /// The unique ID of this model object.
        /// </summary>
        public string ID
        {
            // Reads through the current meta object, so it changes after ChangeId or
            // ReplaceMetaObject.
            get { return _metaObject.ID; }
        }

        /// <summary>
        /// The name of this model object.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indicates whether this model object is marked as deleted.
        /// </summary>
        public virtual bool Deleted { get; set; }

        /// <summary>
        /// This validates this object in the given <see cref="ValidationContext"/>.
        /// If a variable length property does not satisfy its constraints,
        /// the corresponding predicate is executed and a corresponding
        /// <see cref="ValidationErrorEventArgs"/> is submitted.
        /// </summary>
        /// <param name="context">context to validate in</param>
        /// <returns>false if validation produced any error, otherwise true</returns>
        public virtual bool IsValid(ValidationContext context)
        {
            // The default name limit is 50 characters, while the ID limit below is always 128.
            return IsValid(context, 50);
        }

        public virtual bool IsValid(ValidationContext context, Int32 maxLengthOfName)
        {
            // The final argument differs for the two checks: false for ID and true for Name.
            Boolean isValid = CpiValidator.ValidateProperty(this, "ID", ID, 128, false, context);
            // The bitwise &= runs both checks, so errors for ID and Name are each reported even
            // when the first check fails.
            isValid &= CpiValidator.ValidateProperty(this, "Name", Name, maxLengthOfName, true, context);
            return isValid;
        }

        /// <summary>
        /// Changes the ObjID.
        /// </summary>
        /// <param name="newId">The new id.</param>
        public void ChangeId(String newId)
        {
            // Changes the id on the shared meta object, so anything holding the same meta object
            // sees the new id.
            _metaObject.ChangeId(newId);
        }

        /// <summary>
        /// Returns the meta object from this CPI Object.
        /// </summary>
        public MetaObject MetaObject
        {
            get { return _metaObject; }
        }

        /// <summary>
        /// Replaces the meta object.
        /// </summary>
        /// <param name="m">The m.</param>
        public void ReplaceMetaObject(MetaObject m)
        {
            // The id and all other meta data come from the new object from this point on; the old
            // one is no longer referenced.
            _metaObject = m;
        }
        #endregion
    }
}
