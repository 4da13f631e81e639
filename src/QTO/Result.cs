#region Imports
using System;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.CPI;
#endregion

namespace QuariNex.Components.Model.QTO
{
	/// <summary>
	/// Describes a caluculation results with its ObjID, quality, dataType name and value.
	/// </summary>
	public class Result : CpiPersistence, QuariNex.Components.CPI.IResult
	{ 
        /// <summary>
        /// Construct a qto result instance.
        /// </summary>
		public Result()
		{
			DataType="xs:string";
		}
		
		#region IResult

		/// <summary>
		/// The database ID of the object to which this result belongs.
		/// </summary>
		public string ObjID
		{
		    get;
		    set;
		}

		
		/// <summary>
		/// Data type of the caluculation result.
		/// </summary>
		public string DataType
		{
		    get;
		    set;
		}

		/// <summary>
		/// Value of the caluculation result.
		/// </summary>
		public Nullable<double> Value
		{
		    get;
		    set;
		}
		
		/// <summary>
		/// Quality of the calculation result.
		/// </summary>
		public Nullable<int> Quality
		{
		    get;
		    set;
		}
		
		/// <summary>
		/// Get the name of the result.
		/// </summary>
		public string Name
		{
		    get;
		    set;
		}

		/// <summary>
		/// Compare this result class to another one.
		/// </summary>
		/// <param name="r">the other result to be compare with.</param>
		/// <returns>true if the object id, data type, name, quality and value equal those of another result instance</returns>
		public bool IsEqual(QuariNex.Components.CPI.IResult  r)
		{
			if(System.Object.ReferenceEquals(this, r)) {
				return true;
			}
			if(this.ObjID != r.ObjID) {
				return false;
			}
			if(this.DataType != r.DataType) {
				return false;
			}
			if(this.Name != r.Name) {
				return false;
			}
			if(this.Quality.HasValue != r.Quality.HasValue) {
				return false;
			}
			if(this.Quality != null) { 
				if(this.Quality.Value != r.Quality.Value) {
					return false;
				}
			}
			if(this.Value.HasValue != r.Value.HasValue) {
				return false;
			}
			if(this.Value != null) { 
				if(this.Value.Value != r.Value.Value) {
					return false;
				}
			}
			return true;
		}
		#endregion

		#region IValidation

		public bool IsValid(ValidationContext context)
		{
			bool result = true;
			result &= CpiValidator.ValidateProperty(this, "ObjID", ObjID, 128, false, context);

			if (Quality != null) {
				// Quality may be null, but when set must lie in the range 0 to 6.
				result &= CpiValidator.ValidateValueRange(this, () => Quality, Quality.Value, 0, 6, context);
			}

			return result;
		}
		#endregion
	}
}
