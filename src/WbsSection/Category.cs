/*
 * A node of a category tree: each category holds an RNoPart string, plus child categories and
 * positions kept in insertion order. Add and Remove go straight to the lists, so duplicates are
 * kept and Remove drops only the first equal entry. IsValid checks the base object and RNoPart.
 * When the context allows hierarchy checks, it then recurses into every child category and
 * position.
 */
using System.Collections.Generic;
using QuariNex.Components.Util;
using System.Linq;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.WbsSection {
    public class Category : Model.CPI.CpiObject, ICategory {
        /// <summary>
        /// Both lists are exposed directly as IEnumerable, so callers see the live contents. Adding
        /// or removing while such an enumeration is running makes the List throw.
        /// </summary>
        private List<ICategory> _categories = new List<ICategory>();
        private List<IPosition> _positions = new List<IPosition>();

        public Category() { }
        public Category(IInitializer initObj) : base(initObj.Id, initObj.Name) { }

        /// <summary>
        /// Sets only RNoPart; this constructor passes no id or name to the base.
        /// </summary>
        public Category(string rNoPart) {
            _rNoPart = rNoPart;
        }
        public Category(string id, string name) : base(id, name) { }
        public Category(string id, string name, string rNoPart) : base(id, name) {
            _rNoPart = rNoPart;
        }

        #region RNoPart
        private string _rNoPart;
        public string RNoPart {
            get { return _rNoPart; }
            set { _rNoPart = value; }
        }
        #endregion

        #region CategoryCollection
        /// <summary>
        /// Gets the categories as an enumerator.
        /// </summary>
        public IEnumerable<ICategory> Categories {
            get { return _categories; }
        }


        /// <summary>
        /// Adds the category .
        /// </summary>
        /// <param name="category">The category.</param>
        public void AddCategory(ICategory category) {
            // Accepts nulls and duplicates. Entries must be non-null if IsValid later runs with
            // hierarchy checks, because it calls IsValid on each one.
            _categories.Add(category);
        }

        /// <summary>
        /// Removes the category.
        /// </summary>
        /// <param name="category">The category.</param>
        public void RemoveCategory(ICategory category) {
            // Removes the first entry equal to category and does nothing if none matches.
            _categories.Remove(category);
        }

        /// <summary>
        /// Counts the of category.
        /// </summary>
        /// <returns></returns>
        public int CountOfCategory() {
            return _categories.Count;
        }

        #endregion CategoryCollection

        #region PositionCollection
        /// <summary>
        /// Gets the positions as an enumerator.
        /// </summary>
        public IEnumerable<IPosition> Positions {
            get { return _positions; }
        }

        /// <summary>
        /// Adds the position .
        /// </summary>
        /// <param name="position">The position.</param>
        public void AddPosition(IPosition position) {
            _positions.Add(position);
        }

        /// <summary>
        /// Removes the position.
        /// </summary>
        /// <param name="position">The position.</param>
        public void RemovePosition(IPosition position) {
            _positions.Remove(position);
        }

        /// <summary>
        /// Counts the of position.
        /// </summary>
        /// <returns></returns>
        public int CountOfPosition() {
            return _positions.Count;
        }

        #endregion PositionCollection

        public override bool IsValid(ValidationContext context) {
            bool allValid = base.IsValid(context);

            allValid &= CpiValidator.ValidateProperty(this, "RNoPart", RNoPart, 50, true, context);

            // The recursion goes depth-first through nested categories, and &= keeps validating
            // every remaining child after one fails.
            if (context.CanCheckHierachy) {
                foreach (ICategory obj in Categories) {
                    allValid &= obj.IsValid(context);
                }
                foreach (IPosition obj in Positions) {
                    allValid &= obj.IsValid(context);
                }
            }
            return allValid;
        }
    }
}
