/*
 * Holds a quantity-takeoff item: an ID, a description and a list of formulas. Validation checks
 * both strings and, when hierarchy checks are allowed, each formula.
 */
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.QTO
{
    public class ItemData : IItemData
    {
        private string _itemID;
        private string _desc;
        private List<IFormula> _formulaList = new List<IFormula>();

        public ItemData()
        { }

        public ItemData(string itemID, string desc)
        {
            _itemID = itemID;
            _desc = desc;
        }

        public string ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }

        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }      

        public List<IFormula> FormulaList
        {
            // Returns the live list, so callers can change it without going through AddFormula or
            // RemoveFormula.
            get { return _formulaList; }
        }

        public void AddFormula(IFormula formula)
        {
            _formulaList.Add(formula);
        }

        public void RemoveFormula(IFormula formula)
        {
            // Removes the first matching formula and does nothing if it is absent.
            _formulaList.Remove(formula);
        }

        public bool IsValid(ValidationContext context)
        {
            bool ok = true;
            // Plain assignment replaces the initial true; ItemID is limited to 128 characters with
            // flag false, Desc to 255 with flag true.
            ok = CpiValidator.ValidateProperty(this, "ItemID", ItemID, 128, false, context);
            ok &= CpiValidator.ValidateProperty(this, "Desc", Desc, 255, true, context);
            if(context.CanCheckHierachy)
            {
                foreach (var formula in _formulaList)
                {
                    ok &= formula.IsValid(context);
                }
            }
            return ok;
        }
    }
}
