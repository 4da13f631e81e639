/*
 * A CPI object that ties a value and a unit to item, object and position ids. All five start as
 * null, and Value is nullable, so an unset quantity stays distinct from zero. IsValid adds four
 * property checks to the base checks.
 */
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.QTO
{
	public class QtoInstance : CpiObject, QuariNex.Components.CPI.IQtoInstance
	{
		public QtoInstance() { }

		public QtoInstance(string id, string name) : base(id, name) { }

		/// <summary>
		/// Forwards the initializer's id and name to the id and name constructor.
		/// </summary>
		public QtoInstance(QuariNex.Components.CPI.IInitializer initObj) : this(initObj.Id, initObj.Name) { }

		string _itemID = null;
		public string ItemID
		{
			get { return _itemID; }
			set { _itemID = value; }
		}
		
		string _objID = null;
		public string ObjID
		{
			get { return _objID; }
			set { _objID = value; }
		}
		
		string _posID = null;
		public string PosID
		{
			get { return _posID; }
			set { _posID = value; }
		}
		
		double? _value = null;
		public double? Value
		{
			get { return _value; }
			set { _value = value; }
		}

		string _unit = null;
		public string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}

		public override bool IsValid(ValidationContext context)
		{
			// Using &= keeps the remaining checks running after a failure, so Unit, ObjID, PosID
			// and ItemID are all validated every time.
			bool bIsValid = base.IsValid(context);
			bIsValid &= CpiValidator.ValidateProperty(this, "Unit", this.Unit, 50, true, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "ObjID", this.ObjID, 128, true, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "PosID", this.PosID, 128, true, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "ItemID", this.ItemID, 128, true, context);
			return bIsValid;
		}
	}
}
