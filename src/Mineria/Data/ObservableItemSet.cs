using System;
using System.Collections.Generic;

namespace Mineria.Data
{
    /// <summary>
    /// Items kept by their id: UpdateItem adds or replaces, RemoveItem takes out, each raising CollectionChanged.
    /// </summary>
    public sealed class ObservableItemSet<T> where T : class
    {
        private readonly Dictionary<string, T> _items = new Dictionary<string, T>();
        /// <summary>
        /// The key must stay the same for an item while it is held, because it is computed again on
        /// each call.
        /// </summary>
        private readonly Func<T, string> _key;

        public event EventHandler<CollectionChangedEventArgs> CollectionChanged;

        public ObservableItemSet(Func<T, string> key)
        {
            _key = key;
        }

        /// <summary>
        /// Returns a new list on each read, so changes made to it do not reach the set.
        /// </summary>
        public ICollection<T> Items
        {
            get { return new List<T>(_items.Values); }
        }

        public T this[string id]
        {
            get
            {
                T item;
                // A null id yields null instead of throwing.
                return id != null && _items.TryGetValue(id, out item) ? item : null;
            }
        }

        public void UpdateItem(T item)
        {
            // The previous item is read before the overwrite, so a Replace event carries it.
            T old = this[_key(item)];
            _items[_key(item)] = item;
            _OnChanged(old == null ? NotifyCollectionChangedAction.Add : NotifyCollectionChangedAction.Replace, new List<T> { item }, old == null ? null : new List<T> { old });
        }

        /// <summary>
        /// Removes whatever is stored under this item's id, even another instance. The event
        /// carries the stored one.
        /// </summary>
        public void RemoveItem(T item)
        {
            T old = this[_key(item)];
            if (old != null && _items.Remove(_key(item)))
                _OnChanged(NotifyCollectionChangedAction.Remove, null, new List<T> { old });
        }

        /// <summary>
        /// Makes the contents equal to items: those gone are removed, new ones added, the others replaced.
        /// </summary>
        public void Assign(IEnumerable<T> items)
        {
            // When items hold duplicate ids, the later item wins.
            Dictionary<string, T> next = new Dictionary<string, T>();
            foreach (T item in items)
                next[_key(item)] = item;
            List<T> gone = new List<T>(), added = new List<T>(), replaced = new List<T>();
            foreach (KeyValuePair<string, T> pair in _items)
                if (!next.ContainsKey(pair.Key))
                    gone.Add(pair.Value);
            foreach (KeyValuePair<string, T> pair in next)
                (_items.ContainsKey(pair.Key) ? replaced : added).Add(pair.Value);
            _items.Clear();
            foreach (KeyValuePair<string, T> pair in next)
                _items.Add(pair.Key, pair.Value);
            if (gone.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Remove, null, gone);
            if (added.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Add, added, null);
            // Unlike UpdateItem, Replace here carries no old items. The order is Remove, Add,
            // Replace.
            if (replaced.Count > 0)
                _OnChanged(NotifyCollectionChangedAction.Replace, replaced, null);
        }

        private void _OnChanged(NotifyCollectionChangedAction action, List<T> newItems, List<T> oldItems)
        {
            CollectionChanged?.Invoke(this, new CollectionChangedEventArgs { Action = action, NewItems = newItems, OldItems = oldItems });
        }
    }
}
