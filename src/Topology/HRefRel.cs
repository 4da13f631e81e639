using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.PerformanceFactorSection;
using QuariNex.Components.CPI.Core;

namespace QuariNex.Components.Model.Topology
{
	#region NamespaceDoc
	/// <summary>
	/// Relation among objects through the href attribute, holds just the href properties.
	/// </summary> 
	/// <remarks>
	/// Created on 21.04.2008 - 9:32:52
	/// </remarks> 
	#endregion
	public class HRefRel : CpiPersistence, IHRefRel
	{
		/// <summary>
		/// Null until the value constructor or a setter assigns them; the default constructor
		/// leaves both hrefs null, whereas the value constructor never does.
		/// </summary>
		private string _hRefU = null;
		private string _hRefL = null;
		/// <summary>
		/// Starts empty, not null, but the value constructor and the setter may still store null.
		/// </summary>
		private string _objID = string.Empty;

		#region Constructors
		/// <summary>
		/// Constructor for HrefRel with values
		/// </summary>
		/// <param name="objId">The referenced Object ID</param>
		/// <param name="hrefU">The upper Href Path</param>
		/// <param name="hrefL">The lower Href Path</param>
		public HRefRel( string objId, string hrefU, string hrefL)
		{
			_objID = objId;
			// Null hrefs become empty strings here, so instances built this way never expose null
			// hrefs.
			_hRefL = (hrefL != null) ? hrefL : string.Empty;
			_hRefU = (hrefU != null) ? hrefU : string.Empty;				
		}

		/// <summary>
		/// Default constructor for HrefRel
		/// Useful for CPIPersistence but not just for this.
		/// </summary>
		public HRefRel() 
		{
						
		}		
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the objects IDs for relation.
		/// </summary>
		public string ObjID
		{
			get { return _objID; }
			set { _objID = value; }
		}

		/// <summary>
		/// Gets or sets the upper href
		/// </summary>
		public string HRefU
		{
			get { return _hRefU; }
			set { _hRefU = value; }
		}

		/// <summary>
		/// Gets or sets the lower href
		/// </summary>
		public string HRefL
		{
			get { return _hRefL; }
			set { _hRefL = value; }
		}
		#endregion

		#region IValidateable
		/// <summary>
		/// determines whether this object validates
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public bool IsValid(ValidationContext context)
		{
			// ObjID may not be empty while both hrefs may be; all three are limited to 128
			// characters.
			bool ok = CpiValidator.ValidateProperty(this, "ObjID", this.ObjID, 128, false, context);
			// Uses &= rather than && so every property is validated and reported to the context
			// even after one fails.
			ok &= CpiValidator.ValidateProperty(this, "HRefU", this.HRefU, 128, true, context);
			ok &= CpiValidator.ValidateProperty(this, "HRefL", this.HRefL, 128, true, context);			
			return ok;
		}
		#endregion
	}

}
