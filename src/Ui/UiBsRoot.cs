using System.Collections.ObjectModel;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Ui
{
	/// <summary>
	/// This class contains common properties for a building structure root
	/// such as Name and its children.
	/// </summary>
	public class UiBsRoot : GuiElementBase 
	{
		/// <summary>
		/// The name of the "BsItemList" property
		/// </summary>
		public const string PROPERTY_BsItemList = "BsItemList";
		/// <summary>
		/// Replaced wholesale by the BsItemList setter, so Clear empties whichever collection was
		/// assigned last.
		/// </summary>
		private ObservableCollection<UiBsItem> _bsItemRootList = new ObservableCollection<UiBsItem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public UiBsRoot()
        {
        }

	    /// <summary>
		/// Text that is shown in the current building structure tree
		/// </summary>
		public override string DisplayText
		{
			get { return Name; }
		}

		/// <summary>
		/// The name of the building structure item
		/// </summary>
		public string Name { get; set; }

	    /// <summary>
		/// Gets the name as a tool tip
		/// </summary>
		public override string ToolTip
		{
			get { return Name; }
		}

        /// <summary>
        /// Clears all elements in this tree
        /// </summary>
        public void Clear()
        {
            _bsItemRootList.Clear();

            // Raised by hand because clearing the collection in place does not change the property
            // itself.
            NotifyPropertyChanged(PROPERTY_BsItemList);
        }

        /// <summary>
        /// Gets a list with the building structure items.
        /// </summary>
		public ObservableCollection<UiBsItem> BsItemList
		{
			get { return _bsItemRootList; }
			// Raised so that bound views switch to the new collection.
			set
			{
				_bsItemRootList = value;
				NotifyPropertyChanged(PROPERTY_BsItemList);
			}
		}
	}
}
