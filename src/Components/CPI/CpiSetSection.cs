using System.Collections.Generic;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Sets of a section in insertion order, found by ID.
    /// </summary>
    public class CpiSetSection : CpiBaseSection, ICpiSetSection
    {
        private readonly List<ISet> _sets = new List<ISet>();
        private readonly Dictionary<string, ISet> _byId = new Dictionary<string, ISet>();

        /// <summary>The sets in insertion order.</summary>
        public IEnumerable<ISet> SetList
        {
            get { return _sets; }
        }

        /// <summary>Adds a set; one with the same ID is replaced in place.</summary>
        public void AddSet(ISet set)
        {
            ISet old;
            if (_byId.TryGetValue(set.ID, out old))
            {
                _sets[_sets.IndexOf(old)] = set;
            }
            else
            {
                _sets.Add(set);
            }
            _byId[set.ID] = set;
        }

        /// <summary>The set with this ID, or null.</summary>
        public ISet FindSet(string id)
        {
            ISet set = null;
            if (id != null)
            {
                _byId.TryGetValue(id, out set);
            }
            return set;
        }

        /// <summary>Removes the set if it is held here.</summary>
        public void RemoveSet(ISet set)
        {
            if (set != null && _sets.Remove(set))
            {
                _byId.Remove(set.ID);
            }
        }

        /// <summary>True when no set is held.</summary>
        public override bool IsEmpty()
        {
            return _sets.Count == 0;
        }

        /// <summary>Validates every set.</summary>
        public override bool IsValid(ValidationContext context)
        {
            bool ok = base.IsValid(context);
            foreach (ISet set in _sets)
            {
                ok &= set.IsValid(context);
            }
            return ok;
        }
    }
}
