/*
 * Wraps a CpiObject for the UI. It exposes material name, composite status, display mode, display
 * material and a working-space flag, and it serves as its own ICustomTypeDescriptor. Property
 * grids do not get a list reflected from the type. They get whatever SetObjectProperties last
 * stored, and ClearObjectPropertyList drops it. Both constructors run Init, but since the
 * working-space field already starts false, Init raises no change notification. DisplayMaterial
 * and IsWorkingSpaceObject notify when they change; DisplayMode does not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using QuariNex.Components.CPI;
using QuariNex.Components.Localization.Properties;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Ui
{
	public class GuiElementObject : GuiElement<CpiObject>, IUiObjectPropertySimpleList, ICustomTypeDescriptor
	{
		/// <summary>
		/// The id key is a fixed literal, while the other labels come from localized resources.
		/// </summary>
		public static readonly string UiPropertyID = "cpiID";
		public static readonly string UiPropertyName = Resources.Components_TXT_Description;
		public static readonly string UiPropertyComposite = Resources.Components_TXT_Composite;
		public static readonly string UiPropertyValueIsComposite = Resources.Components_TXT_IsComposite;
		public static readonly string UiPropertyValueNoComposite = Resources.Components_TXT_IsNoComposite;
		public static readonly string UiPropertyValueCompositePart = Resources.Components_TXT_IsCompositeChild;
		public static readonly string UiPropertyNegative = Resources.Components_TXT_Negative;
		public static readonly string UiPropertyValueNegativeIsTrue = Resources.Components_TXT_NegativeTrue;
		public static readonly string UiPropertyValueNegativeIsFalse = Resources.Components_TXT_NegativeFalse;

		public const string PROPERTY_Geometry = "Geometry";
		public const string PROPERTY_DisplayMaterial = "DisplayMaterial";
		public const string PROPERTY_DisplayMode = "DisplayMode";
		public const string PROPERTY_ObjectInfo = "ObjectInfo";

		public static readonly string PROPERTY_IsWorkingSpaceObject = "IsWorkingSpaceObject";

		public enum EDisplayMode { Default, Solid, Wired }

		public GuiElementObject()
		{
			Init();
		}

		public GuiElementObject(CpiObject o)
			: base(o)
		{
			Init();
		}

		private void Init()
		{
			IsWorkingSpaceObject = false;
		}



		public string MaterialName
		{
			get 
			{
				// Returns an empty string, never null, both for non-Object3D elements and for an
				// Object3D without a material.
				var obj3d = Element as Object3D;
				if (obj3d != null)
				{
					if (obj3d.Material != null)
					{
						return obj3d.Material.Name;
					}
					else
					{
						return String.Empty;
					}
				}
				return String.Empty;
			}
		}

		public bool IsComposite
		{
			get	
			{
				var container = Element as QuariNex.Components.CPI.IContainer;
				// A null Element, or one that is not a container, counts as not composite.
				return container != null ? container.IsComposite : false;
			}
		}

		public string CompositeType
		{
			get
			{
				// The child test comes first, so an element that passes both tests is labelled as
				// a composite child.
				if (Geometry3D.Common.IsCompositeChild(Element))
				{
					return Resources.Components_TXT_IsCompositeChild;
				}
				else if (Geometry3D.Common.IsComposite(Element))
				{
					return Resources.Components_TXT_IsComposite;
				}
				else
				{
					return Resources.Components_TXT_IsNoComposite;
				}
			}
		}

        private EDisplayMode _displayMode = EDisplayMode.Default;
        public EDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                // Stores the change without any notification, unlike the other settable display
                // properties.
                if (_displayMode != value)
                {
                    _displayMode = value;
                }
            }
        }

        /// <summary>
        /// Writing this field directly skips the notification that the property setter raises.
        /// </summary>
        public bool _isWorkingSpaceObject = false;
        public bool IsWorkingSpaceObject
        {
            get { return _isWorkingSpaceObject; }
            set
            {
                if (_isWorkingSpaceObject != value)
                {
                    _isWorkingSpaceObject = value;
                    NotifyPropertyChanged(PROPERTY_IsWorkingSpaceObject);
                }
            }
        }

		public bool IsGenericObject
		{
			// A null Element gives false.
			get { return Element != null ? Element is GenericObject : false; }
		}		

		public void ClearObjectPropertyList()
		{
			_propertyDescriptorCollectionCache = null;
		}

		public IEnumerable<UiObjectPropertySimple> GetObjectProperties()
		{
			if (_propertyDescriptorCollectionCache != null)
			{
				// Returns null, not an empty sequence, when no list has been stored or after it
				// has been cleared.
				return _propertyDescriptorCollectionCache.Cast<UiObjectPropertySimple>();
			}
			return null;
		}

		public void SetObjectProperties(UiObjectPropertySimple[] objectPropertyList)
		{
			// A null or empty array keeps the previous cache; only ClearObjectPropertyList empties
			// it.
			if (objectPropertyList != null && objectPropertyList.Length > 0)
			{
				_propertyDescriptorCollectionCache = new PropertyDescriptorCollection(objectPropertyList);
			}
		}

		private PropertyDescriptorCollection _propertyDescriptorCollectionCache = null;

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			// This and the members below report no attributes, events, converter, editor or
			// default property, so a grid sees only the cached properties.
			return new AttributeCollection(null);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return null;
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return null;
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return null;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return new EventDescriptorCollection(null);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return new EventDescriptorCollection(null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored, and the cache is returned as it is, null until
			// SetObjectProperties has stored a list.
			return _propertyDescriptorCollectionCache;
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// This wrapper is the owner, so the cached descriptors receive it as their component.
			return this;
		}

		public virtual Material DisplayMaterial
		{
			get
			{
				return _displayMaterial;
			}
			set
			{
				if (_displayMaterial != value)
				{
					_displayMaterial = value;
					NotifyPropertyChanged(PROPERTY_DisplayMaterial);
				}
			}
		}

		private Material _displayMaterial = null;

        public override string DisplayText
        {
            // Requires a non-null Element, unlike IsGenericObject, which checks for null.
            get { return Element.Name; }
        }

        public override string ToolTip
        {
            get { return Element.Name; }
        }
    }
}
