/*
 * Base for UI-bound elements that raises PropertyChanged for Marked, Selected, Expanded and
 * Visible, using the PROPERTY_ constants as names. Each setter notifies only on an actual change
 * and only while PropertyNotificationEnabled is true.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuariNex.Components.Model.Ui
{
	public abstract class GuiElementBase : INotifyPropertyChanged
	{
		public GuiElementBase()
		{
			PropertyNotificationEnabled = true;
		}
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propname)
		{
			// Changes made while notification is disabled are not queued, and re-enabling it does
			// not replay them.
			if(PropertyChanged != null && PropertyNotificationEnabled) 
				PropertyChanged(this, new PropertyChangedEventArgs(propname));
		}

		public bool PropertyNotificationEnabled { get; set; }

		public const string PROPERTY_Marked = "Marked";
		private bool _marked;

		public const string PROPERTY_Selected = "Selected";
		private bool _selected;

		public const string PROPERTY_Visible = "Visible";
		/// <summary>
		/// Visible starts true, while the other flags start false.
		/// </summary>
		private bool _visible = true;

		public const string PROPERTY_Expanded = "Expanded";
		private bool _expanded;

		public bool Marked
		{
			get { return _marked; }
			set
			{
				if(_marked != value)
				{
					_marked = value;
					NotifyPropertyChanged(PROPERTY_Marked);
				}
			}
		}

		public bool Selected
		{
			get { return _selected; }
			set
			{
				if(_selected != value)
				{
					_selected = value;
					NotifyPropertyChanged(PROPERTY_Selected);
				}
			}
		}

		public bool Expanded
		{
			get { return _expanded; }
			set
			{
				if(_expanded != value)
				{
					_expanded = value;
					NotifyPropertyChanged(PROPERTY_Expanded);
				}
			}
		}

		public bool Visible
		{
			get { return _visible; }
			set
			{
				if(_visible != value)
				{
					_visible = value;
					NotifyPropertyChanged(PROPERTY_Visible);
				}
			}
		}

		public const string PROPERTY_DisplayText = "DisplayText";
		/// <summary>
		/// Neither DisplayText nor ToolTip raises PropertyChanged here; the base DisplayText is
		/// always empty.
		/// </summary>
		public virtual string DisplayText
		{
			get
			{
				return string.Empty;
			}
		}

		public const string PROPERTY_ToolTip = "ToolTip";
		public virtual string ToolTip { get; set; }
	}
}
