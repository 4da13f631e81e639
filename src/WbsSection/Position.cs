#region Imports
using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;
#endregion

namespace QuariNex.Components.Model.WbsSection
{
	/// <summary>
	/// Represents a single Position in the Wbs hierarchy.
	/// </summary>
	public class Position : CpiObject, IPosition
	{
		private string _rNoPart;
		private double? _up;
		private string _currency;
		private string _unit;

		/// <summary>
		/// RNoPart of the position: Unique Key in a Wbs (max. length 50).
		/// </summary>
		public string RNoPart
		{
			get { return _rNoPart; }
			set { _rNoPart = value; }
		}

		/// <summary>
		/// Unit price
		/// </summary>
		public double? UP
		{
			get { return _up; }
			set { _up = value; }
		}

		/// <summary>
		/// Currency of the Unit Price (max. length 50)
		/// </summary>
		public string Currency
		{
			get { return _currency; }
			set { _currency = value; }
		}

		/// <summary>
		/// Unit of the position (max. length 50)
		/// </summary>
		public string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}

		public Position()
		{
		}


		/// <param name="initObj">CpiInitializer: use Visual.Util.Database.CpiHelperFacade to construct the appropriate CpiInitializer</param>
		public Position(IInitializer initObj)
			: base(initObj.Id, initObj.Name)
		{
		}


		public Position(string rNoPart)
		{
			_rNoPart = rNoPart;
		}

		/// <param name="id">Id of the position; Limitation Max.length 100, Must be <b>Unique</b> in a wbs</param>
		/// <param name="name">Name of the position; Limitation Max.length 100</param>
		public Position(string id, string name) : base(id, name)
		{
		}

		/// <param name="id">Id of the position; Limitation Max.length 100, Must be <b>Unique</b> in a wbs</param>
		/// <param name="name">Name of the position; Limitation Max.length 100</param>
		/// <param name="rNoPart">Referenz number part of the materialnumber. Max.length 50; Must be <b>Unique</b> in a wbs</param>
		public Position(string id, string name ,string rNoPart) : base(id, name)
		{
			_rNoPart = rNoPart;
		}

		/// <param name="rNoPart">RNoPart of the position: Unique Key in a Wbs; Max. length 50</param>
		/// <param name="UP">Unit price</param>
		/// <param name="unit">Unit of the position; Max. length 50</param>
		/// <param name="currency">Currency of the Unit Price; Max. length 50</param>
		public Position(string rNoPart, double UP, string unit, string currency)
		{
			_rNoPart = rNoPart;
			_up = UP;
			_unit = unit;
			_currency = currency;
		}

		/// <param name="id">String: unique id in the position section. Max.length 100; Must be <b>Unique</b> in a position section</param>
		/// <param name="name">String: name of the position. Max.length 100</param>
		/// <param name="rNoPart">String: RNoPart of the position; Unique Key in a Wbs. Max. length 50; Must be <b>Unique</b> in a wbs</param>
		/// <param name="UP">Numeric: unit price.</param>
		/// <param name="unit">String: unit of the position. Max. length 50</param>
		/// <param name="currency">String: currency of the unit price. Max. length 50</param>
		public Position(string id, string name, string rNoPart, double? UP, string unit, string currency) : base(id, name)
		{
			_rNoPart = rNoPart;
			_up = UP;
			_unit = unit;
			_currency = currency;
		}

		public override bool IsValid(ValidationContext context)
		{
			// The base check uses a maximum length of 100 for the id and name.
			bool result = base.IsValid(context, 100);
			// RNoPart is required (false means no null) and may hold at most 50 characters; Unit
			// and Currency may be null, also up to 50 characters.
			result &= CpiValidator.ValidateProperty(this, "RNoPart", RNoPart, 50, false, context);
			result &= CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);
			result &= CpiValidator.ValidateProperty(this, "Currency", Currency, 50, true, context);
			return result;
		}
	}
}
