/*
 * Extends the simple descriptor with Visible and ReadOnly flags that raise PropertyChanged, and
 * makes IsReadOnly follow the ReadOnly flag instead of always being true. Values still live in the
 * inherited Value, so GetValue, SetValue and ResetValue ignore the component they are given.
 */
using System.ComponentModel;

namespace QuariNex.Components.Model.Ui
{
    public class UiObjectProperty : UiObjectPropertySimple
    {
        public const string PROPERTY_ReadOnly = "ReadOnly";
        public const string PROPERTY_Visible = "Visible";

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Starts true, so a new property reports IsReadOnly until ReadOnly is set to false.
        /// </summary>
        private bool _isReadOnly = true;
        private bool _isVisible = true;

        public UiObjectProperty(string name)
            : base(name)
        {
            Header = name;
        }

        #region Additional instance properties

        public virtual bool Visible
        {
            get { return _isVisible; }

            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _isVisible = value;
                OnPropertyChanged(PROPERTY_Visible);
            }
        }

        public virtual bool ReadOnly
        {
            get { return _isReadOnly; }

            set
            {
                // Only a real change raises PropertyChanged.
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged(PROPERTY_ReadOnly);
                }
            }
        }

        #endregion

        #region Overridden Base Members

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate first so that a handler removed between the null check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler temp = PropertyChanged;

            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override System.Type ComponentType
        {
            get { return typeof(UiObjectProperty); }
        }

        public override object GetValue(object component)
        {
            return Value;
        }

        public override bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public override void ResetValue(object component)
        {
            Value = null;
        }

        public override void SetValue(object component, object value)
        {
            Value = value;
        }

        #endregion
    }
}
