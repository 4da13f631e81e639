/*
 * Collects pending GUI changes for a consumer to apply: added and removed items, changed
 * properties, and selection and visibility sets with their flags. The collections are exposed
 * directly for callers to fill.
 */
using System.Collections.Generic;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Ui
{
    public class GuiModelChanges<TKey, TUIElement>
    {
        private List<KeyValuePair<TKey, TUIElement>> _guiItemsAdded = new List<KeyValuePair<TKey, TUIElement>>();
        private List<KeyValuePair<TKey, TUIElement>> _guiItemsRemoved = new List<KeyValuePair<TKey, TUIElement>>();
        private List<KeyValuePair<string, TUIElement>> _propertiesChanged = new List<KeyValuePair<string, TUIElement>>();

        private HashSet<TUIElement> _selectionItems = new HashSet<TUIElement>();

        private HashSet<TUIElement> _visibilityItems = new HashSet<TUIElement>();

        public List<KeyValuePair<TKey, TUIElement>> GuiItemsAdded
        {
            get { return _guiItemsAdded; }
        }

        public List<KeyValuePair<TKey, TUIElement>> GuiItemsRemoved
        {
            get { return _guiItemsRemoved; }
        }

        public List<KeyValuePair<string, TUIElement>> PropertiesChanged
        {
            get { return _propertiesChanged; }
        }

        public HashSet<TUIElement> SelectionItems
        {
            get { return _selectionItems; }
        }

        public HashSet<TUIElement> VisibilityItems
        {
            get { return _visibilityItems; }
        }


        public bool Reset { get; set; }

        public bool SelectionChanged { get; set; }

        public bool VisibilityChanged { get; set; }

        public bool CoreModelChanged
        {
            // Selection and visibility changes do not count here: with Reset false, one added item
            // makes this true, while a changed selection alone leaves it false.
            get { return Reset || GuiItemsAdded.Count > 0 || GuiItemsRemoved.Count > 0; }
        }
        

        public GuiModelChanges()
        {
            SelectionChanged = false;
            VisibilityChanged = false;
        }
    }
}
