/*
 * Links an ActID and a VtID to an ordered list of set references. Ids the constructors don't
 * receive stay null. Set references are added and removed only through the methods, and SetRefs
 * returns the live list, so it shows later changes. IsValid checks both ids and, when hierarchy
 * checks are allowed, each set reference.
 */
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Sim4DSection
{
	public class Act2Qto : QuariNex.Components.CPI.IAct2Qto
	{
		private string _actID;
		public string ActID
		{
			get { return _actID; }
			set { _actID = value; }
		}

		private string _vtID;
		public string VtID
		{
			get { return _vtID; }
			set { _vtID = value; }
		}

		public IEnumerable<QuariNex.Components.CPI.ISetRef> SetRefs
		{
			get { return _setRefs; }
		}

		List<QuariNex.Components.CPI.ISetRef> _setRefs = new List<QuariNex.Components.CPI.ISetRef>();

		public Act2Qto()
		{
		}


		public Act2Qto(string actID)
		{
			_actID = actID;
		}


		public Act2Qto(string actID, string vtID)
		{
			_actID = actID;
			_vtID = vtID;
		}

		public void AddSetRef(QuariNex.Components.CPI.ISetRef setRef)
		{
			_setRefs.Add(setRef);
		}

		public void RemoveSetRef(QuariNex.Components.CPI.ISetRef setRef)
		{
			_setRefs.Remove(setRef);
		}

		/// <summary>
		/// Counts every added entry, including duplicates, since the list does not reject repeats.
		/// </summary>
		public int CountOfSetRef()
		{
			return _setRefs.Count;
		}

		public bool IsValid(ValidationContext context)
		{
			bool bIsValid = true;
			// ActID and VtID are checked with opposite boolean flags, in the same way ID and
			// Author are handled elsewhere in this model.
			bIsValid &= CpiValidator.ValidateProperty(this, "ActID", this.ActID, 128, false, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "VtID", this.VtID, 128, true, context);
			if (context.CanCheckHierachy)
			{
				foreach (QuariNex.Components.CPI.ISetRef setRef in _setRefs)
				{
					bIsValid &= setRef.IsValid(context);
				}
			}
			return bIsValid;
		}
	}
}
