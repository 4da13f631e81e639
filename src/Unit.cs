#region Imports
using System;
using System.Collections.Concurrent;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Localization;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;
#endregion

namespace QuariNex.Components.Model
{
	/// <summary>
	/// Digits defaults to 3, RoundMode to Commercial and ConvFactor to 1.0, so a new unit converts
	/// one to one.
	/// </summary>
	public class Unit : CpiPersistence, IUnit
	{
		public Unit()
		{
		}

		/// <param name="initObj">CpiInitializer: use Visual.Util.Database.CpiHelperFacade to construct the appropriate CpiInitializer</param>
		public Unit(IInitializer initObj)
		{
		}






		/// <summary>
		/// Specifies how insignificant digits are rounded (e.g. truncate, round up, round down)
		/// </summary>
		public ERoundMode RoundMode {
			get { return _roundMode; }
			set { _roundMode = value; }
		}

		/// <summary>
		/// Specifies if zeroes are removed from the end of a decimal number (e.g. 1.0000 --> 1)
		/// </summary>
		public EDigitsMode DigitsMode
        {
			get { return _digitsMode; }
			set { _digitsMode = value; }
		}

		/// <summary>
		/// Specifies how many decimal digits to maintain, only if FDigitsMode dictates them to be maintained.
		/// </summary>
		public byte Digits
        {
			get { return _digits; }
			set { _digits = value; }
		}

		/// <summary>
		/// The base unit required by the technical rule to which this unit belongs
		/// </summary>
		public string LinearBaseUnit{
			get{ return _linearBaseUnit; }
			// Stored in lower case, so "M2" reads back as "m2"; null is kept as null.
			set{
				if(value == null)
					_linearBaseUnit = null;
				else
					_linearBaseUnit = value.ToLower();
			}
		}

		/// <summary>
		/// The conversion factor to convert this unit to the unit specified in FLinearBaseUnit
		/// </summary>
		public double ConvFactor
        {
			get { return _convFactor; }
			set { _convFactor = value; }
		}

		/// <summary>
		/// A description for this unit
		/// </summary>
		public string Description{ get; set; }

		/// <summary>
		/// The dimensionality of this unit. If zero, it is an ordinary unit; if non-zero, it is a base unit, and specifies the number of dimensions.
		/// </summary>
		public int Dim{ get; set; }

		/// <summary>
		/// The name of this unit
		/// </summary>
		public string Name{ get; set; }

		/// <summary>
		/// The base unit required by the technical rule to which this unit belongs
		/// </summary>
		public string BaseUnit{
			get{ return _baseUnit; }
			set{
				if(value == null)
					_baseUnit = null;
				else
					_baseUnit = value.ToLower();
			}
		}

		/// <summary>
		/// Validate the current class against some formula to ensure integrity.
		/// </summary>
		/// <returns>false if any error occurs</returns>
		public bool IsValid(ValidationContext context)
		{
			// Name is required with at most 50 characters; the base units may be null but are also
			// limited to 50 characters.
			bool result = true;
			result &= CpiValidator.ValidateProperty (this, "Name", Name, 50, false, context);
			result &= CpiValidator.ValidateProperty (this, "BaseUnit", BaseUnit, 50, true, context);
			result &= CpiValidator.ValidateProperty (this, "LinearBaseUnit", LinearBaseUnit, 50, true, context);
			return result;
		}

		EDigitsMode 		_digitsMode;
		string 	_baseUnit;
		string 	_linearBaseUnit;
		ERoundMode 	_roundMode = ERoundMode.Commercial;
		byte 		_digits = 3;
		double 		_convFactor = 1.0;
	}
}
