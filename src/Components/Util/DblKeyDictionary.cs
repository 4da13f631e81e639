using System.Collections;
using System.Collections.Generic;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// Dictionary with a pair of keys: outer key -> (inner key -> value). An outer key is only
    /// present while it holds at least one value. Enumeration yields every (key1, key2, value).
    /// </summary>
    public class DblKeyDictionary<TKey1, TKey2, TValue> : IEnumerable<DblKeyValue<TKey1, TKey2, TValue>>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> _outer = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();

        /// <summary>The underlying outer dictionary (live, not a copy).</summary>
        public Dictionary<TKey1, Dictionary<TKey2, TValue>> OuterDictionary
        {
            get { return _outer; }
        }

        /// <summary>All outer keys (live collection).</summary>
        public ICollection<TKey1> FirstKeys
        {
            get { return _outer.Keys; }
        }

        /// <summary>Value stored under (k1, k2), or default(TValue) if there is none.</summary>
        public TValue this[TKey1 k1, TKey2 k2]
        {
            get
            {
                Dictionary<TKey2, TValue> inner;
                TValue value;
                if (_outer.TryGetValue(k1, out inner) && inner.TryGetValue(k2, out value))
                {
                    return value;
                }
                return default(TValue);
            }
        }

        /// <summary>True if a value is stored under (k1, k2).</summary>
        public bool Contains(TKey1 k1, TKey2 k2)
        {
            Dictionary<TKey2, TValue> inner;
            return _outer.TryGetValue(k1, out inner) && inner.ContainsKey(k2);
        }

        /// <summary>Adds a value; throws ArgumentException if (k1, k2) is already present.</summary>
        public void Add(TKey1 k1, TKey2 k2, TValue v)
        {
            GetOrCreateInner(k1).Add(k2, v);
        }

        /// <summary>Stores a value under (k1, k2), replacing an existing one.</summary>
        public void Insert(TKey1 k1, TKey2 k2, TValue v)
        {
            GetOrCreateInner(k1)[k2] = v;
        }

        /// <summary>Removes every value under the outer key k1; false if k1 was not present.</summary>
        public bool Remove(TKey1 k1)
        {
            return _outer.Remove(k1);
        }

        /// <summary>
        /// Removes the value under (k1, k2); the outer key goes when its last value goes. Only
        /// removes, so it may be called while enumerating FirstKeys.
        /// </summary>
        public bool Remove(TKey1 k1, TKey2 k2)
        {
            Dictionary<TKey2, TValue> inner;
            if (!_outer.TryGetValue(k1, out inner) || !inner.Remove(k2))
            {
                return false;
            }
            if (inner.Count == 0)
            {
                _outer.Remove(k1);
            }
            return true;
        }

        /// <summary>The inner dictionary (inner key -> value) of k1, or null if k1 is not present.</summary>
        public Dictionary<TKey2, TValue> SecondKeys(TKey1 k1)
        {
            Dictionary<TKey2, TValue> inner;
            return _outer.TryGetValue(k1, out inner) ? inner : null;
        }

        /// <summary>True if no value is stored.</summary>
        public bool IsEmpty()
        {
            return _outer.Count == 0;
        }

        /// <summary>Removes all values.</summary>
        public void Clear()
        {
            _outer.Clear();
        }

        /// <summary>Enumerates all (key1, key2, value) entries.</summary>
        public IEnumerator<DblKeyValue<TKey1, TKey2, TValue>> GetEnumerator()
        {
            foreach (KeyValuePair<TKey1, Dictionary<TKey2, TValue>> outer in _outer)
            {
                foreach (KeyValuePair<TKey2, TValue> inner in outer.Value)
                {
                    yield return new DblKeyValue<TKey1, TKey2, TValue>(outer.Key, inner.Key, inner.Value);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Dictionary<TKey2, TValue> GetOrCreateInner(TKey1 k1)
        {
            Dictionary<TKey2, TValue> inner;
            if (!_outer.TryGetValue(k1, out inner))
            {
                inner = new Dictionary<TKey2, TValue>();
                _outer.Add(k1, inner);
            }
            return inner;
        }
    }
}
