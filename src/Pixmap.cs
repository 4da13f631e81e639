/*
 * Holds a named, typed pixmap; only its Value string is checked by CpiValidator, not Name or Type.
 */
using System;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model
{
	public class Pixmap : IPixmap
	{
		private string _name;
		private string _type;
		private string _value;

		public string Name
		{
			get { return _name; }
			set { _name = value;}
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public bool IsValid(ValidationContext context)
		{// Validate validates the model instance using the validator.
			// The property name "Value" is passed as a string literal, so renaming the property
			// also needs this literal changed.
			return CpiValidator.ValidateProperty(this, "Value", this.Value, false, context);
		}

		public string Value
		{
			get { return _value; }
			set { _value = value;}
		}

		public Pixmap()
		{
		}
	}
}
