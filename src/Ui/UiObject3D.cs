/*
 * Presents an Object3D as a grid row: its name, its material name, and ten generic columns,
 * Property1 to Property10, whose text comes from a dictionary filled by SetProperties.
 * SetProperties maps each incoming property's name to a column key through a caller-supplied
 * table, so the fixed properties act as bindable slots for any properties assigned to them.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Geometry3D;
using System.Collections.Generic;

namespace QuariNex.Components.Model.Ui
{
	public class UiObject3D : GuiElement<Object3D>
	{
		public const string PROPERTY_Property1 = "Property1";
		public const string PROPERTY_Property2 = "Property2";
		public const string PROPERTY_Property3 = "Property3";
		public const string PROPERTY_Property4 = "Property4";
		public const string PROPERTY_Property5 = "Property5";
		public const string PROPERTY_Property6 = "Property6";
		public const string PROPERTY_Property7 = "Property7";
		public const string PROPERTY_Property8 = "Property8";
		public const string PROPERTY_Property9 = "Property9";
		public const string PROPERTY_Property10 = "Property10";
		
		/// <summary>
		/// Keyed by column name (the PROPERTY_ constants), not by each property's own name.
		/// </summary>
		private Dictionary<string, QuariNex.Components.Model.CPI.Property> _properties = new Dictionary<string, QuariNex.Components.Model.CPI.Property>();

		#region Properties

		/// <summary>
		/// Returns an empty string, not null, when there is no element or no material.
		/// </summary>
		public string MaterialName
		{
			get
			{
				Object3D object3D = this.Element;
				if (object3D != null)
				{
					if ( object3D.Material != null ) return object3D.Material.Name;
					else return string.Empty;
				}
				return string.Empty;
			}

		}

		/// <summary>
		/// An unassigned column yields an empty string instead of throwing, so its bound cell shows
		/// blank.
		/// </summary>
		public string this[string getterName]
		{
			get
			{
				if (_properties.ContainsKey(getterName))
				{
					return _properties[getterName].Value.ToString();
				}
				return string.Empty;
			}
		}

		public string Property1
		{
			get { return this[UiObject3D.PROPERTY_Property1]; }
		}

		public string Property2
		{
			get { return this[UiObject3D.PROPERTY_Property2]; }
		}

		public string Property3
		{
			get { return this[UiObject3D.PROPERTY_Property3]; }
		}

		public string Property4
		{
			get { return this[UiObject3D.PROPERTY_Property4]; }
		}

		public string Property5
		{
			get { return this[UiObject3D.PROPERTY_Property5]; }
		}

		public string Property6
		{
			get { return this[UiObject3D.PROPERTY_Property6]; }
		}

		public string Property7
		{
			get { return this[UiObject3D.PROPERTY_Property7]; }
		}

		public string Property8
		{
			get { return this[UiObject3D.PROPERTY_Property8]; }
		}

		public string Property9
		{
			get { return this[UiObject3D.PROPERTY_Property9]; }
		}

		public string Property10
		{
			get { return this[UiObject3D.PROPERTY_Property10]; }
		}

		#endregion

		#region Methods

		public void SetProperties(IEnumerable<IProperty> properties, SortedList<string, string> propertyNameToGridColumn)
		{
			this._properties.Clear();
			foreach (var prop in properties)
			{
        QuariNex.Components.Model.CPI.Property property = prop as QuariNex.Components.Model.CPI.Property;
				// The SortedList indexer throws KeyNotFoundException for a name missing from the
				// mapping, and Add throws ArgumentException when two properties map to one column.
				// Because of the earlier Clear, such a failure leaves only the entries added
				// before it.
				this._properties.Add(propertyNameToGridColumn[prop.Name], property);
			}
		}

		#endregion


		#region IGuiElement Members

		public override string DisplayText
		{
			get { return this.Element.Name; }
		}

		public override string ToolTip
		{
			get { return this.Element.Name; }
		}

		#endregion
	}
}
