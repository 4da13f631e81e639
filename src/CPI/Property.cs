#region Imports
using System;
using System.Collections.Generic;
using System.Text;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Localization;
using QuariNex.Components.Util;
#endregion

namespace QuariNex.Components.Model.CPI
{
	/// <summary>
	/// The name, data type, value and unit are held in a CpiPropertyProperties instance shared
	/// between properties with equal content.
	/// </summary>
	public class Property : CpiPersistence, IProperty
	{
		#region object pooling to reduce memory

		/// <summary>
		/// A static cache shared by all properties and threads; entries are never removed except by
		/// ClearCpiPropertyInstances, so it grows with every distinct value.
		/// </summary>
		private static Dictionary<string, CpiPropertyProperties> _cpiPropertyInstanceMap =
			new Dictionary<string, CpiPropertyProperties>();


		/// <summary>
		/// Byte arrays are never cached because their ToString gives only the type name, so unequal
		/// arrays would share one key.
		/// </summary>
		protected CpiPropertyProperties GetCpiPropertyInstance(string name, string dataType, object value, string unit)
		{
			lock (_cpiPropertyInstanceMap)
			{
				if (value is Byte[])
				{
					return new CpiPropertyProperties(name, dataType, value, unit);
				}
				else
				{
					// Null value and null or empty unit both become "", so they share one cache
					// entry; for example name "L", type "xs:double", value 2.5 and no unit give
					// the key "L|xs:double|Double:2.5|".
					string valueString = "";
					if (value != null)
						valueString = value.GetType().Name + ":" + value.ToString();

					string unitString = "";
					if (!string.IsNullOrEmpty(unit))
						unitString = unit;

					// The key uses the value's type and ToString, so values of different types that
					// print alike get instances of their own; an unescaped "|" inside a part can still
					// map unequal inputs to one cached instance.
					var sb = new StringBuilder();
					sb.Append(name);
					sb.Append("|" + dataType);
					sb.Append("|" + valueString);
					sb.Append("|" + unitString);
					string cacheKey = sb.ToString();

					CpiPropertyProperties cpiPropInstance = null;
					if (!_cpiPropertyInstanceMap.TryGetValue(cacheKey, out cpiPropInstance))
					{
						cpiPropInstance = new CpiPropertyProperties(name, dataType, value, unit);
						_cpiPropertyInstanceMap.Add(cacheKey, cpiPropInstance);
						return cpiPropInstance;
					}
					else
					{
						return cpiPropInstance;
					}
				}
			}
		}

		public static void ClearCpiPropertyInstances()
		{
			lock (_cpiPropertyInstanceMap)
			{
				_cpiPropertyInstanceMap.Clear();
			}
		}

		public static int CpiPropertyInstanceCount
		{
			get
			{
				int cnt = 0;
				lock (_cpiPropertyInstanceMap)
				{
					cnt = _cpiPropertyInstanceMap.Count;
				}
				return cnt;
			}
		}

		#endregion


		#region Construction


		/// <summary>
		/// Construct an uninitialized Property
		/// </summary>
		public Property()
		{
		}

		/// <summary>
		/// Construct a Property and immediately initialize it.
		/// </summary>
		/// <param name="objID">The CPI Id of the object to which this property belongs</param>
		/// <param name="property">The other Property Instance, where these value should be copy.</param>
		public Property(string objID, Property property)
		{
			this.ObjID = objID;
			// The source's getter is private, but is reachable here because it is in the same
			// class.
			this.Properties = property.Properties;
		}

		/// <summary>
		/// Construct a Property and immediately initialize it.
		/// </summary>
		/// <param name="objID">Id of the object to which this property belongs</param>
		/// <param name="name">Name of the property</param>
		/// <param name="datatype">Datatype of the property</param>
		/// <param name="value">Value of this property</param>
		public Property(string objID, string name, string datatype, object value)
		{
			this.ObjID = objID;
			if (datatype == "xs:string")
			{
				value = GetValidXmlStringValue(value?.ToString());
			}
			Properties = GetCpiPropertyInstance(name, datatype, value, null);
		}

		/// <summary>
		/// Construct a Property and immediately initialize it.
		/// </summary>
		/// <param name="objID">The CPI Id of the object to which this property belongs</param>
		/// <param name="name">The name of the property</param>
		/// <param name="datatype">The datatype of the property</param>
		/// <param name="value">The value of the property</param>
		/// <param name="unit">unit of this property to be stored in database</param>
		public Property(string objID, string name, string datatype, object value, string unit)
		{
			this.ObjID = objID;
			if (datatype == "xs:string")
			{
				value = GetValidXmlStringValue(value?.ToString());
			}
			Properties = GetCpiPropertyInstance(name, datatype, value, unit);
		}

		/// <summary>
		/// Construct a Property, initialize it and set its value to a string.
		/// </summary>
		/// <param name="objID">The Id of the object to which this property belongs</param>
		/// <param name="name">Name of the property</param>
		/// <param name="xmlStringValue">Value of this property, where the string is verified to be a valid string in an xml document.</param>
		public Property(string objID, string name, string xmlStringValue)
		{
			this.ObjID = objID;
			Properties = GetCpiPropertyInstance(name, "xs:string", GetValidXmlStringValue(xmlStringValue), null);
		}

		#endregion

		#region Modify

		public CpiPropertyProperties Properties
		{
			// The getter is private, so outside code can replace the shared instance but never
			// read it.
			private get
			{
				return _properties;
			}
			set
			{
				// Assigning the instance already held is skipped; any other value is cleaned for
				// xs:string and swapped for the cached instance, so two equal properties share one
				// object.
				if (value != _properties)
				{
					object storedValue = value.Value;
					if (value.DataType == "xs:string")
					{
						storedValue = GetValidXmlStringValue(value.Value?.ToString());
					}

					_properties = GetCpiPropertyInstance(value.Name, value.DataType, storedValue, value.Unit);
				}
			}
		}


		/// <summary>
		/// Modify the property after construction.
		/// </summary>
		/// <param name="name">Name of the property</param>
		/// <param name="datatype">Datatype of the property</param>
		/// <param name="value">Value of this property</param>
		public void Modify(string name, string datatype, object value)
		{
			// Keeps the current unit; a property never initialized has none.
			if (datatype == "xs:string")
			{
				value = GetValidXmlStringValue(value?.ToString());
			}
			 Properties = GetCpiPropertyInstance(name, datatype, value, _properties?.Unit);
		}


		/// <summary>
		/// Modify the property after construction.
		/// </summary>
		/// <param name="name">Name of the property</param>
		/// <param name="datatype">Datatype of the property</param>
		/// <param name="value">Value of property</param>
		/// <param name="unit">unit of this property</param>
		public void Modify(string name, string datatype, object value, string unit)
		{
			// A null unit keeps the existing unit rather than clearing it.
			if (unit == null)
			{
				Modify(name, datatype, value);
				return;
			}
			if (datatype == "xs:string")
			{
				value = GetValidXmlStringValue(value?.ToString());
			}
			 Properties = GetCpiPropertyInstance(name, datatype, value, unit);
		}

		#endregion

		#region IProperty

		public string ObjID
		{
			get;
			set;
		}

		public string DataType
		{
			get { return Properties.DataType; }
		}

		public string Name
		{
			get { return Properties.Name; }
		}

		public object Value
		{
			get { return Properties.Value; }
		}

		/// <summary>
		/// Drops characters outside the XML 1.0 Char range (tab, LF, CR, 0x20–0xD7FF,
		/// 0xE000–0xFFFD); surrogate halves are dropped, so characters above U+FFFF are removed
		/// too. A null argument gives null.
		/// </summary>
		public static string GetValidXmlStringValue(String value)
		{
			if (value == null)
				return null;
			StringBuilder ret = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '\t' 
					|| c == '\n' 
					|| c == '\r' 
					|| c >= 0x20 && c <= 0xD7FF 
					|| c >= 0xE000 && c <= 0xFFFD 
					) //  valid char
				{
					ret.Append(c);
				}
			}
			// When nothing was removed, the original string is returned rather than a copy.
			if (ret.Length == value.Length)
				return value;
			return ret.ToString();
		}

		public string Unit
		{
			get { return Properties.Unit; }
		}

		public bool IsValid(ValidationContext context)
		{
			bool result = true;

			result &= CpiValidator.ValidateProperty(this, "ObjID", ObjID, 128, false, context);
			result &= CpiValidator.ValidateProperty(this, "Name", Name, 255, false, context);
			result &= CpiValidator.ValidateProperty(this, "DataType", DataType, 50, false, context);
			result &= CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);
			
			
			// Binary values are measured in Base64 form, where n bytes take 4·ceil(n/3)
			// characters, so about 189 bytes fit the 255 limit.
			if (DataType == "xs:base64Binary")
			{
				var val = Value as Byte[];
				if(val != null) {
					string strVal = Convert.ToBase64String(val);
					result &= CpiValidator.ValidateProperty(this, "Value", strVal, 255, true, context);
					
				}
					
			}
			if (DataType == "xs:string")
			{
				if (Value != null)
				{
					result &= CpiValidator.ValidateProperty(this, "Value", Value.ToString(), 255, true, context);
				}
			}
			return result;
		}


		public static IProperty CreateInstance()
		{
			return new Property();
		}
		#endregion

		#region Private

		private CpiPropertyProperties _properties;
		#endregion
	}
}
