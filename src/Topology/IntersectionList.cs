/*
 * Stores intersections keyed by a pair of object IDs in a two-key dictionary, together with a
 * tolerance and a unit. When Sym is true, a pair and its reverse count as the same intersection:
 * AddIntersection rejects either order and stores the smaller ID first. Intersections builds a
 * list sorted by left and then right ID and caches it. AddIntersection and RemoveIntersections
 * clear that cache, so the next read rebuilds it.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.Topology
{
    public class IntersectionList : CpiPersistence, IIntersectionList
    {
        /// <summary>
        /// The defaults are a tolerance of 0.0001 in metres.
        /// </summary>
        private double _eps = 0.0001;
        private bool _sym = true;
        private EUnit _unit = (EUnit)System.Enum.Parse(typeof(EUnit), "m");

        private DblKeyDictionary<string, string, IIntersection> _intersectionList = new DblKeyDictionary<string, string, IIntersection>();
        /// <summary>
        /// A null value means the sorted view must be rebuilt on the next read of Intersections.
        /// </summary>
        List<IIntersection> _sortedIntersections = null;

        public IntersectionList(double eps, EUnit unit )
        {
            _eps = eps;
            _unit = unit;
        }

        public IntersectionList()
        {
        }

        public IntersectionList(double eps, EUnit unit, bool sym)
        {
            _eps = eps;
            _unit = unit;
            _sym = sym;
        }

        public void AddIntersection(IIntersection objPair)
        {
            _sortedIntersections = null;

            if (_sym)
            {
                // A duplicate in either order is silently ignored, and the entry added first is
                // kept.
                if (_intersectionList.Contains(objPair.IDLeft, objPair.IDRight) || _intersectionList.Contains(objPair.IDRight, objPair.IDLeft))
                    return;
                else
                {
                    // The passed object itself is changed: adding ("B","A") swaps it to ("A","B")
                    // before it is stored.
                    if (string.Compare(objPair.IDLeft, objPair.IDRight) > 0)
                    {
                        string help = objPair.IDLeft;
                        objPair.IDLeft = objPair.IDRight;
                        objPair.IDRight = help;
                    }
                    _intersectionList.Add(objPair.IDLeft, objPair.IDRight, objPair);
                }
            }
            else
            {
                if (_intersectionList.Contains(objPair.IDLeft, objPair.IDRight))
                    return;
                else
                    _intersectionList.Add(objPair.IDLeft, objPair.IDRight, objPair);
            }
        }

        public IIntersection FindIntersection(string leftId, string rightId)
        {
            if (_sym)
            {
                IIntersection isect = _intersectionList[leftId, rightId];
                if (isect != null)
                    return isect;

                // The reverse order is also tried, so a lookup succeeds whichever order the caller
                // uses.
                isect = _intersectionList[rightId, leftId];
                if (null != isect)
                    return isect;
            }
            else
            {
                IIntersection isect = _intersectionList[leftId, rightId];
                if (null != isect)
                    return isect;

            }
            return null;
        }

        [System.Obsolete("This method is obsolete; Use property IntersectionsCount instead!!")]
        public int CountIntersections()
        {
            return _intersectionList.Count();
        }

        public int IntersectionsCount
        {
            get { return _intersectionList.Count(); }
        }

        /// <summary>
        /// Returns this list unchanged; the sorting happens in the Intersections getter.
        /// </summary>
        public IntersectionList Sort()
        {
            return this;
        }

        public bool IsValid(ValidationContext context)
        {
            // Unit is validated as a string with a limit of 50.
            bool ok = CpiValidator.ValidateProperty(this, "Unit", Unit, 50, true, context);

            if (context.CanCheckHierachy)
            {
                foreach (var item in Intersections)
                {
                    ok &= item.IsValid(context);
                }
            }

            return ok;
        }

        public void RemoveIntersections(string objID)
        {
            _sortedIntersections = null;

            // remove all entries (objID, inter.ID)
            var secondKeys = _intersectionList.SecondKeys(objID);
            if (null != secondKeys)
            {
                // Removes every entry with objID as its first key in one call; SecondKeys is null
                // when there are none.
                _intersectionList.Remove(objID);
            }

            // remove all entries (inter.ID, objID)
            var del = new Dictionary<string, string>();
            // Keys are collected first and removed afterwards, so the dictionary is not changed
            // while it is being enumerated.
            foreach (DblKeyValue<string, string, IIntersection> inter in _intersectionList)
            {
                if (inter.Key2 == objID && !del.ContainsKey(inter.Key1))
                    del.Add(inter.Key1, inter.Key2);
            }
            foreach (KeyValuePair<string, string> pair in del)
            {
                _intersectionList.Remove(pair.Key, pair.Value);
            }
        }

        #region IIntersectionList implementation

        public IEnumerable<IIntersection> Intersections
        {
            get
            {
                if (_sortedIntersections == null)
                {
                    _sortedIntersections = new List<IIntersection>();

                    // enumerate first-keys in ascending order
                    var firstKeys = _intersectionList.FirstKeys.OrderBy(s => s).Select(s => s);
                    // for every first-key enumerate the second-keys in ascending order
                    // and add the resulting intersections to the internal list of 
                    // sorted intersections
                    foreach (var firstKey in firstKeys)
                    {
                        // Within each first key, entries are ordered by IDRight; for example,
                        // (B,C), (A,D) and (A,B) come out as (A,B), (A,D), (B,C).
                        var sortedIsctns = _intersectionList.SecondKeys(firstKey).Values.OrderBy(isec => isec.IDRight).Select(isec => isec);
                        _sortedIntersections.AddRange(sortedIsctns);
                    }
                }
                // The cached list itself is returned and reused until the next add or remove.
                return _sortedIntersections;
            }
        }

        #endregion

        public double Eps
        {
            get { return _eps; }
            set { _eps = value; }
        }

        public bool Sym
        {
            get { return _sym; }
            set { _sym = value; }
        }

        public string Unit
        {
            get
            {
                // The stored enum is converted to its unit string through Util.Unit.
                return Components.Util.Unit.ToString(_unit);
            }
            set
            {
                _unit = QuariNex.Components.Util.Unit.ToUnit(value);
            }
        }
    }
}
