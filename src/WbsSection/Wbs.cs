/*
 * A work breakdown structure object that holds an ordered list of categories and validates them
 * together with itself.
 */
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.WbsSection
{
     public class Wbs : QuariNex.Components.Model.CPI.CpiObject, IWbs
    {
        private List<ICategory> _categories = new List<ICategory>();

        public IEnumerable<ICategory> Categories
        {
            get { return _categories; }
        }

        public Wbs(IInitializer initObj)
             : base(initObj.Id, initObj.Name)
         {
         }
 
         public Wbs()
         { 
         }
 
         public Wbs(string id, string name)
             : base(id, name)
         {
         }

        public void AddCategory(ICategory category)
        {
            // No duplicate check: the same category can be added twice, and RemoveCategory removes
            // only its first occurrence.
            _categories.Add(category);
        }

        public void RemoveCategory(ICategory category)
        {
            _categories.Remove(category);
        }

        public int CountOfCategory()
        {
            return this._categories.Count;
        }

        public override bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
        {
            bool isValid = base.IsValid(context);

            // Categories are validated only when the context allows a hierarchy check, and & keeps
            // every check running.
            if (context.CanCheckHierachy)
            {
                foreach (var item in Categories)
                    isValid = isValid & item.IsValid(context);
            }

            return isValid;
        }
    }
}
