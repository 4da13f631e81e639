/*
 * Implements PropertyDescriptor over a value held in the descriptor itself rather than in any
 * component, with a separate Header that starts as the name. GetValue, SetValue and ResetValue all
 * go through Value and ignore the component argument, so each instance carries exactly one value.
 */
using System;
using System.ComponentModel;

namespace QuariNex.Components.Model.Ui
{
    public class UiObjectPropertySimple : PropertyDescriptor
    {
        private object _value;
        private string _header;

        public UiObjectPropertySimple(string name)
            : base(name, null)
        {
            _header = name;
        }

        #region Instance Properties

        public virtual object Value
        {
            get { return _value; }

            set { _value = value; }
        }

        public virtual string Header
        {
            get { return _header; }

            set { _header = value; }
        }

        #endregion

        #region Overridden Base Members

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return typeof(UiObjectPropertySimple); }
        }

        public override object GetValue(object component)
        {
            return Value;
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get
            {
                // With no value yet, string is reported as the type; otherwise the type follows
                // whatever object Value currently holds, e.g. int after Value = 5.
                if (_value == null)
                    return "".GetType();

                return _value.GetType();
            }
        }

        public override void ResetValue(object component)
        {
            Value = null;
        }

        public override void SetValue(object component, object value)
        {
            Value = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        #endregion

    }
}
