#region Imports
using System.Collections.Generic;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using System.Linq.Expressions;
#endregion

namespace QuariNex.Components.Model.QTO
{
	/// <summary>
	/// Describes a calculation formula.
	/// </summary>
	public class Formula : QuariNex.Components.CPI.Core.CpiPersistence, QuariNex.Components.CPI.IFormula
	{        
		
		private bool _orig;
		private bool _qto;
		private string _text;
		private string _var;
		/// <summary>
		/// Results are keyed by ObjID and created on first add, so a formula holds at most one
		/// result per object.
		/// </summary>
		private Dictionary<string, QuariNex.Components.CPI.IResult> _resultList;
		
		#region Construction
		public Formula() {}

		/// <summary>
		/// Construct the fromula instance.
		/// </summary>
		/// <param name="orig">DIN 276 Original (For checking)</param>
		/// <param name="qto">DIN 276 QTO</param>
		/// <param name="text">Formula Text</param>
		/// <param name="var">Name of Meta variable. One of (V), (M2), (M3), (mp), (Länge), (Breite), (Höhe), (Wichte), (Volumen), (Masse), (Fläche), (Kosten)</param>
		public Formula(bool orig, bool qto, string text, string var)
		{
			_orig = orig;
			_qto = qto;
			_text = text;
			_var = var;
		}
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// For checking (not to exceed the limits of economy).
		/// </summary>
		public bool Orig
		{
			get { return _orig; }
			set { _orig = value; }
		}
		
		/// <summary>
		/// For calculation in the QTO
		/// </summary>
		public bool Qto
		{
			get { return _qto; }
			set { _qto = value; }
		}
		
		/// <summary>
		/// Formula statement.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
		
		/// <summary>
		/// Name of Meta variable. One of (V), (M2), (M3), (mp), (Länge), (Breite), (Höhe), (Wichte), (Volumen), (Masse), (Fläche), (Kosten)
		/// </summary>
		public string Var
		{
			get { return _var; }
			set { _var = value; }
		}

		/// <summary>
		/// Result of the formula.
		/// </summary>
		public IEnumerable<QuariNex.Components.CPI.IResult> ResultList
			{
				get
				{
					if (_resultList != null) {
						return _resultList.Values;
					}
					// Returns a new empty list when nothing was added, never null.
					return new List<QuariNex.Components.CPI.IResult>();
				}
			}
		#endregion
		
		#region CPI Query
		
		public int ResultsCount
		{
			get
			{
				if (_resultList != null) {
					return _resultList.Count;
				}
				return 0;
			}
		}
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Add a result instance.
		/// </summary>
		/// <param name="result">A result instance</param>
		public void AddResult(QuariNex.Components.CPI.IResult result)
		{
			if (_resultList == null) {
				_resultList = new Dictionary<string, QuariNex.Components.CPI.IResult>();
			}
			// A second result with an ObjID already present is silently ignored rather than
			// replacing the first; a null ObjID throws.
			if (!_resultList.ContainsKey(result.ObjID)) {
				_resultList.Add(result.ObjID, result);
			}
		}
		
		/// <summary>
		/// Remove a result instance.
		/// </summary>
		/// <param name="result">the Result instance to be removed</param>
		public void RemoveResult(QuariNex.Components.CPI.IResult result)
		{
			if (_resultList != null) {
				// Removes by ObjID, so it can remove a different result instance with the same id.
				_resultList.Remove(result.ObjID);
			}
		}

		/// <summary>
		/// Search a result instance in this formula.
		/// </summary>
		/// <param name="objId">Id of the result instance.</param>
		/// <returns>null if the result instance is not found.</returns>
		public QuariNex.Components.CPI.IResult FindResult(string objId) 
		{
			if (_resultList != null) {
				QuariNex.Components.CPI.IResult result = null;
				if (_resultList.TryGetValue(objId, out result)) {
					return result;
				}
			}
			return null;
		}
		#endregion
		
		#region IValidation

		/// <summary>
		/// Validate the current class against some formula to ensure integrity.
		/// </summary>
		/// <returns>false if any error occurs</returns>
		public bool IsValid(ValidationContext context)
		{
			// Var may be null; when set it may hold at most 50 characters.
			bool result = CpiValidator.ValidateProperty(this, "Var", Var, 50, true, context);

			if (context.CanCheckHierachy) 
			{
				if (_resultList != null)
				{
					foreach(var formulaResult in _resultList.Values)
					{
						result &= formulaResult.IsValid(context);
					}
				}
			}
			return result;
		}
		#endregion
	}
}
