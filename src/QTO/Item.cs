/*
 * A quantity item with key, match key and description that also holds child items by ID, so items
 * form a tree. AddItem, RemoveItem and FindItem work on the direct children only, and IsValid
 * checks this item's fields and, when the context allows, recurses into every child.
 */
using System.Collections.Generic;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.QTO
{
     public class Item : QuariNex.Components.Model.CPI.CpiObject, IItem
     {
         public Item()
         { 
         }
 
         public Item(string id, string name)
            : base(id, name)
         {
         }

         public Item(IInitializer initObj) : this(initObj.Id, initObj.Name) {}

         public Item(string id, string key, string matchKey, string name, string desc) : base(id, name)
         {
             _key = key;
             _matchKey = matchKey;
             _desc = desc;
         }

         private string _key;
         private string _matchKey;
         private string _desc;
         private Dictionary<string, IItem> _items = new Dictionary<string, IItem>();

         public string Key
         {
             get { return _key; }
             set { _key = value; }
         }

         public string MatchKey
         {
             get { return _matchKey; }
             set { _matchKey = value; }
         }

         public string Desc
         {
             get { return _desc; }
             set { _desc = value; }
         }


         public IEnumerable<IItem> ItemList
         {
             get { return this._items.Values; }
         }

         public int ItemsCount
         {
             get { return this._items.Count; }
         }

         public void AddItem(IItem item)
         {
             // A child whose ID is already present is ignored, so the first one stays.
             if (!this._items.ContainsKey(item.ID))
             {
                 this._items.Add(item.ID, item);
             }
         }

         public void RemoveItem(IItem item)
         {
             // Removal is by ID, so any child with the same ID is removed, not only this instance.
             this._items.Remove(item.ID);
         }

         public IItem FindItem(string id)
         {
             IItem item = null;
             // Null when no direct child has the ID; grandchildren are not searched.
             if (this._items.TryGetValue(id, out item))
             {
                 return item;
             }

             return null;
         }

         public override bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
         {
             // Unlike ClashRun and Wbs, this calls the base check with 100; & keeps every later
             // check running, with Key and MatchKey limited to 50 and Desc to 255.
             bool isValid = base.IsValid(context, 100);

             isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "Key", this.Key, 50, true, context);
             isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "MatchKey", this.MatchKey, 50, true, context);
             isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "Desc", this.Desc, 255, true, context);

             if (context.CanCheckHierachy)
             {
                 foreach (var item in this._items.Values)
                     isValid = isValid & item.IsValid(context);
             }

             return isValid;
         }
     }
}
