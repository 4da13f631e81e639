using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// The batch of additions and removals handed to CoreModelChanged. Reset means the whole model
    /// must be treated as changed, whatever the lists hold.
    /// </summary>
    public class CoreModelChanges<TKey, TValue>
    {
        public List<KeyValuePair<TKey,TValue>> Added
        {
            get { return _added; }
        }
        public List<KeyValuePair<TKey, TValue>> Removed
        {
            get { return _removed; }
        }
        public bool Reset { get; set; }

        private List<KeyValuePair<TKey, TValue>> _added = new List<KeyValuePair<TKey, TValue>>();
        private List<KeyValuePair<TKey, TValue>> _removed = new List<KeyValuePair<TKey, TValue>>();

        public CoreModelChanges()
        {
            Reset = false;
        }

        public bool IsEmpty()
        {
            // A batch with Reset set counts as non-empty, so it is still delivered when both lists
            // are empty.
            if (Reset)
                return false;
            if (Added.Count > 0)
                return false;
            if (Removed.Count > 0)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Holds key/value objects of a provided type.
    /// </summary>
    /// <typeparam name="TKey">
    /// The type of the key of the key/value pairs stored by this CoreModel.
    /// </typeparam>
    /// <typeparam name="TValue">
    /// The type of the value of the key/value pairs stored by this CoreModel.
    /// </typeparam>
    public class CoreModel<TKey, TValue> : IDictionary<TKey, TValue>
    {
        public delegate void CoreModelHandler(object sender, CoreModelChanges<TKey, TValue> changes);
        public event CoreModelHandler CoreModelChanged;

        /// <summary>
        /// Initializes a new default instance of this class.
        /// </summary>
        public CoreModel()
        {
            _objects = new Dictionary<TKey, TValue>();
            NotificationsEnabled = true;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the core model change event is fired
        /// when modifications end or the model is cleared.
        /// </summary>
        public bool NotificationsEnabled { get; set; }

        /// <summary>
        /// Updates the model view (or everything else that is bound to the model).
        /// </summary>
        public void UpdateAll()
        {
            // Only marks a reset; nothing is sent until a later EndModifications. Outside a
            // modification block the next Add or Remove replaces this batch, so the reset is lost.
            if (_entryChanges == null)
            {
                _entryChanges = new CoreModelChanges<TKey, TValue>();
            }
            _entryChanges.Reset = true;
        }

        /// <summary>
        /// Signals that the model is about to be modified. Notifications won't be 
		/// sent until <see cref="EndModifications"/> is called.
        /// </summary>
        public virtual void StartModifications()
        {
            // Only the outermost call starts a new batch; nested calls join the open one. Two
            // Start calls need two End calls.
            if(_modificationRunning == 0)
            {
                _entryChanges = new CoreModelChanges<TKey, TValue>();
            }
            ++_modificationRunning;
        }

        /// <summary>
        /// Signals that modifications are over now and updates allowed.
		/// <para>
		/// <see cref="StartModifications"/> must have been called before to be 
		/// able to use this method.</para>
        /// </summary>
        public virtual void EndModifications()
        {
            // An End call without a matching Start is ignored and the counter is set back to zero.
            --_modificationRunning;
            if(_modificationRunning < 0)
            {
                _modificationRunning = 0;
                return;
            }
            // The batch is sent only when the outermost block closes. With notifications disabled
            // the batch is dropped, because the next Start replaces it.
            if (_modificationRunning == 0 && _entryChanges != null && !_entryChanges.IsEmpty() && NotificationsEnabled)
            {
                if (CoreModelChanged != null)
                    CoreModelChanged(this, _entryChanges);
            }
        }

        /// <summary>
        /// Finds a model object.
        /// </summary>
        /// <param name="key">
        /// The key of the model object to return.
        /// </param>
        /// <returns>
        /// The model object with the given key, <c>default(TValue)</c> is no
        /// such key exists.
        /// </returns>
        public TValue FindObject(TKey key)
        {
            // Returns default(TValue) for a missing key instead of throwing.
            TValue value;
            TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Adds an object to the model if there is no object container with the 
		/// given <paramref name="key"/> yet.
        /// </summary>
        /// <param name="key">
        /// The key of the object that shall be added.
        /// </param>
        /// <param name="obj">
        /// The object that shall be added.
        /// </param>
        public void RegisterObject(TKey key, TValue obj)
        {
            // An existing key keeps its old value, and no change is reported.
            if (!ContainsKey(key))
            {
                Add(key, obj);
            }
        }

        /// <summary>
        /// Removes an object from the model.
        /// </summary>
        /// <param name="key">
        /// The key of the object that shall be removed, if it exists.
        /// </param>
        public void UnRegisterObject(TKey key)
        {
            if (ContainsKey(key))
            {
                Remove(key);
            }
        }

        /// <summary>
        /// Gets the set of registered core elements marked as deleted.
        /// </summary>
        public HashSet<string> DeletedCoreElements
        {
            get
            {
                HashSet<string> deleted = new HashSet<string>();
                foreach (TValue obj in _objects.Values)
                {
                    CpiObject cpiObj = obj as CpiObject;
                    if (cpiObj != null && cpiObj.Deleted)
                    {
                        deleted.Add(cpiObj.ID);
                    }
                }

                return deleted;
            }
        }

        /// <inheritdoc/>
        public void Add(TKey key, TValue value)
        {
            _objects.Add(key, value);
            // Inside a modification block the addition is only recorded. Outside, it is sent at
            // once, even when NotificationsEnabled is false.
            if (_modificationRunning > 0)
            {
                _entryChanges.Added.Add(new KeyValuePair<TKey, TValue>(key, value));
            }
            else
            {
                _entryChanges = new CoreModelChanges<TKey, TValue>();
                _entryChanges.Added.Add(new KeyValuePair<TKey, TValue>(key, value));
                if (CoreModelChanged != null)
                    CoreModelChanged(this,_entryChanges);
                _entryChanges = null;
            }
        }

        /// <inheritdoc/>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            // The explicit interface Add stores the pair without recording or reporting a change.
            _objects.Add(key, value);
        }

        /// <inheritdoc/>
        /// <remarks>
        /// <p>This method will not notify about updates/additions since the collection cannot detect how the value is used.</p>
        /// </remarks>
        public bool ContainsKey(TKey key)
        {
            return _objects.ContainsKey(key);
        }

        /// <inheritdoc/>
        public ICollection<TKey> Keys
        {
            get { return _objects.Keys; }
        }

        /// <inheritdoc/>
        public bool Remove(TKey key)
        {
            // The indexer throws KeyNotFoundException for a missing key before anything is
            // removed; UnRegisterObject checks the key first for this reason.
            TValue v = _objects[key];
            bool b = _objects.Remove(key);

            if (_modificationRunning > 0)
            {
                _entryChanges.Removed.Add(new KeyValuePair<TKey, TValue>(key, v));
            }
            else
            {
                _entryChanges = new CoreModelChanges<TKey, TValue>();
                _entryChanges.Removed.Add(new KeyValuePair<TKey, TValue>(key, v));
                if (CoreModelChanged != null)
                    CoreModelChanged(this,_entryChanges);
                _entryChanges = null;
            }

            return b;
        }

        /// <inheritdoc/>
        /// <remarks>
        /// <p>This method will not notify about updates/additions since the collection cannot detect how the value is used.</p>
        /// </remarks>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _objects.TryGetValue(key, out value);
        }

        /// <inheritdoc/>
        public ICollection<TValue> Values
        {
            get { return _objects.Values; }
        }

        /// <inheritdoc/>
        public TValue this[TKey key]
        {
            get
            {
                return _objects[key];
            }
            set
            {
                // Values can only be changed through Add and Remove, so that every change can be
                // reported.
                throw new NotSupportedException();
            }
        }

        /// <inheritdoc/>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            _objects.Clear();

            if (_modificationRunning > 0)
            {
                // Inside a block the clear is recorded as a reset. Additions recorded earlier in
                // the same batch are still listed with it.
                _entryChanges.Reset = true;
            }
            else
            {
                _entryChanges = new CoreModelChanges<TKey, TValue>();
                _entryChanges.Reset = true;
                if (NotificationsEnabled)
                {
                    if (CoreModelChanged != null)
                        CoreModelChanged(this, _entryChanges);
                }
                _entryChanges = null;
            }
        }

        /// <summary>
        /// Clears pending changes if any.
        /// </summary>
        public void ClearPendingChanges()
        {
            // Empties the open batch but leaves it in place, so an open modification block can
            // keep recording.
            if (_entryChanges != null)
            {
                _entryChanges.Added.Clear();
                _entryChanges.Removed.Clear();
                _entryChanges.Reset = false;
            }
        }

        /// <inheritdoc/>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _objects.Contains(item);
        }

        /// <inheritdoc/>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _objects.ToArray().CopyTo(array, arrayIndex);
        }

        /// <inheritdoc/>
        public int Count
        {
            get { return _objects.Count; }
        }

        /// <inheritdoc/>
        public bool IsReadOnly
        {
            get { return _objects.IsReadOnly; }
        }

        /// <inheritdoc/>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the pair without recording or reporting a change, unlike Remove(TKey).
            return _objects.Remove(item);
        }

        /// <inheritdoc/>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IDictionary<TKey, TValue> _objects;
        private int _modificationRunning = 0;

        private CoreModelChanges<TKey, TValue> _entryChanges;
    }
}
