using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Currency
{
    /// <summary>
    /// Represents a class for currencies.
    /// </summary>
    public class Currency : CpiPersistence, ICurrency
    {
        private double? _rate;
        private string _name;

        /// <summary>
        /// Constructs a new object of this class.
        /// </summary>
        public Currency()
        {
        }
        /// <summary>
        /// Constructs a new object of this class with a given rate.
        /// </summary>
        /// <param name="rate">
        /// The currency's rate.
        /// </param>
        public Currency(double? rate)
        {
            _rate = rate;
        }

        /// <summary>
        /// Gets or sets the number of digits after the decimal separator.
        /// </summary>
        public byte? FracDigits { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the rate.
        /// </summary>
        public double? Rate
        {
            get { return _rate; }
            set { _rate = value; }
        }

        /// <summary>
        /// Gets or sets the ISO code.
        /// </summary>
        public byte? IsoCode { get; set; }

        /// <summary>
        /// Checks if the object fulfills all CPI requirements.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {
            var valid = true;

            // Name is required, up to 50 characters. Desc is optional, up to 255 characters. Rate,
            // IsoCode and FracDigits are not checked.
            valid &= CpiValidator.ValidateProperty(
                this, "Name", Name, 50, false, context);

            valid &= CpiValidator.ValidateProperty(
                this, "Desc", Desc, 255, true, context);

            return valid;
        }
    }
}
