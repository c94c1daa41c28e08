using System;
using System.Collections;
using System.Collections.Generic;

namespace Mineria.Data
{
    /// <summary>
    /// A dictionary that raises CollectionChanged with the values added (Add), swapped (Replace) or taken out
    /// (Remove), then PropertyChanged.
    /// </summary>
    public sealed class ObservableDictionary<TKey, TValue> : ObservableEntity, IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

        public event EventHandler<CollectionChangedEventArgs> CollectionChanged;

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public ICollection<TKey> Keys
        {
            get { return _items.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return _items.Values; }
        }

        /// <summary>
        /// Setting an existing key raises Replace even when the new value equals the old one. A new
        /// key raises Add.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return _items[key]; }
            set
            {
                TValue old;
                bool replaced = _items.TryGetValue(key, out old);
                _items[key] = value;
                if (replaced)
                    _OnChanged(NotifyCollectionChangedAction.Replace, new List<TValue> { value }, new List<TValue> { old });
                else
                    _OnChanged(NotifyCollectionChangedAction.Add, new List<TValue> { value }, null);
            }
        }

        /// <summary>
        /// A duplicate key throws before any event is raised.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            _items.Add(key, value);
            _OnChanged(NotifyCollectionChangedAction.Add, new List<TValue> { value }, null);
        }

        public bool Remove(TKey key)
        {
            TValue old;
            // This removes the key and captures its value in one lookup, so the Remove event
            // carries the value that was held.
            if (!_items.Remove(key, out old))
                return false;
            _OnChanged(NotifyCollectionChangedAction.Remove, null, new List<TValue> { old });
            return true;
        }

        /// <summary>
        /// All removals are reported together as one Remove event. Keys not held are skipped, and
        /// if none are found no event is raised.
        /// </summary>
        public void RemoveRange(IEnumerable<TKey> keys)
        {
            List<TValue> removed = new List<TValue>();
            foreach (TKey key in keys)
            {
                TValue old;
                if (_items.Remove(key, out old))
                    removed.Add(old);
            }
            if (removed.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Remove, null, removed);
        }

        /// <summary>
        /// Keys are copied first, because removing while enumerating the live key collection would
        /// throw.
        /// </summary>
        public void Clear()
        {
            RemoveRange(new List<TKey>(_items.Keys));
        }

        /// <summary>
        /// Makes the contents equal to source: keys it lacks are removed, new keys added, and keys whose value
        /// differs replaced, each kind raised as one change.
        /// </summary>
        public void Assign(IDictionary<TKey, TValue> source)
        {
            // Keys to drop are gathered first, because _items cannot change while its keys are
            // enumerated.
            List<TKey> gone = new List<TKey>();
            foreach (TKey key in _items.Keys)
                if (!source.ContainsKey(key))
                    gone.Add(key);
            RemoveRange(gone);
            // Example: held {a:1, b:2}, source {b:3, c:4}. This gives Remove [1], then Add [4],
            // then Replace [3] with old [2].
            List<TValue> added = new List<TValue>(), replaced = new List<TValue>(), old = new List<TValue>();
            foreach (KeyValuePair<TKey, TValue> pair in source)
            {
                TValue current;
                if (!_items.TryGetValue(pair.Key, out current))
                    added.Add(pair.Value);
                else if (!EqualityComparer<TValue>.Default.Equals(current, pair.Value))
                {
                    old.Add(current);
                    replaced.Add(pair.Value);
                }
                else
                    continue;
                // Writing during this loop is allowed because the loop enumerates source, not
                // _items.
                _items[pair.Key] = pair.Value;
            }
            // Events always come in this order: Remove, then Add, then Replace.
            if (added.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Add, added, null);
            if (replaced.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Replace, replaced, old);
        }

        public bool ContainsKey(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _items.TryGetValue(key, out value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_items).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // This removes only when the key maps to exactly this value.
            return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item) && Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Subscribers are dropped before the base dispose, so nothing hears later changes.
        /// </summary>
        protected override void _DisposeInternal()
        {
            CollectionChanged = null;
            base._DisposeInternal();
        }

        private void _OnChanged(NotifyCollectionChangedAction action, List<TValue> newItems, List<TValue> oldItems)
        {
            // Listeners see CollectionChanged first, then PropertyChanged for "Values".
            CollectionChanged?.Invoke(this, new CollectionChangedEventArgs { Action = action, NewItems = newItems, OldItems = oldItems });
            _NotifyPropertyChanged("Values");
        }

        /// <summary>
        /// Adds the source's pairs, replacing the values of keys already held.
        /// </summary>
        public void AddRange(IDictionary<TKey, TValue> source)
        {
            // Starting from a copy of the current pairs means Assign sees no key as gone. Only new
            // keys and changed values are reported.
            Dictionary<TKey, TValue> merged = new Dictionary<TKey, TValue>(_items);
            foreach (KeyValuePair<TKey, TValue> pair in source)
                merged[pair.Key] = pair.Value;
            Assign(merged);
        }
}
}
