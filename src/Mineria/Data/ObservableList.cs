using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mineria.Data
{
    /// <summary>
    /// A list that raises CollectionChanged with the items added or taken out, then PropertyChanged under its name.
    /// With observeItems it also passes on the PropertyChanged of its items; with ownsItems, disposing the list
    /// disposes its items.
    /// </summary>
    public class ObservableList<T> : ObservableEntity, IList<T>, INotifyCollectionChanged
    {
        private readonly List<T> _items = new List<T>();
        private readonly string _name;
        private readonly bool _ownsItems;
        /// <summary>
        /// With observeItems, an item held twice is subscribed twice, so its changes are forwarded
        /// twice.
        /// </summary>
        private readonly bool _observeItems;

        public event EventHandler<CollectionChangedEventArgs> CollectionChanged;

        public ObservableList() : this(null, false, false)
        {
        }

        public ObservableList(string name, bool ownsItems, bool observeItems)
        {
            _name = name;
            _ownsItems = ownsItems;
            _observeItems = observeItems;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                T old = _items[index];
                // The old item is unsubscribed before the swap, so only the new item is observed.
                _Observe(old, false);
                _items[index] = value;
                _Observe(value, true);
                _OnChanged(NotifyCollectionChangedAction.Replace, new List<T> { value }, new List<T> { old });
            }
        }

        public void Add(T item)
        {
            Insert(_items.Count, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            // The input is copied first, so a lazy sequence runs once and the list may be passed
            // its own contents. Empty input raises nothing.
            List<T> added = new List<T>(items);
            if (added.Count == 0)
                return;
            _items.AddRange(added);
            foreach (T item in added)
                _Observe(item, true);
            _OnChanged(NotifyCollectionChangedAction.Add, added, null);
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            _Observe(item, true);
            _OnChanged(NotifyCollectionChangedAction.Add, new List<T> { item }, null);
        }

        public bool Remove(T item)
        {
            // Only the first equal occurrence is removed.
            int index = _items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item = _items[index];
            _items.RemoveAt(index);
            // Each removal drops one subscription, matching the one added when the item was
            // inserted.
            _Observe(item, false);
            _OnChanged(NotifyCollectionChangedAction.Remove, null, new List<T> { item });
        }

        public void Clear()
        {
            // An empty list raises no event.
            if (_items.Count == 0)
                return;
            // A snapshot is taken so the Remove event and the unsubscribing still see the items
            // after _items is emptied.
            List<T> removed = new List<T>(_items);
            _items.Clear();
            foreach (T item in removed)
                _Observe(item, false);
            _OnChanged(NotifyCollectionChangedAction.Remove, null, removed);
        }

        public void Sort(Comparison<T> comparison)
        {
            List<T> old = new List<T>(_items);
            _items.Sort(comparison);
            // Raised as Replace with the whole list in new order and in old order. Subscriptions
            // are unchanged.
            _OnChanged(NotifyCollectionChangedAction.Replace, new List<T>(_items), old);
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Items are unsubscribed and, with ownsItems, disposed. No Remove event is raised, and
        /// subscribers are then dropped.
        /// </summary>
        protected override void _DisposeInternal()
        {
            foreach (T item in _items)
            {
                _Observe(item, false);
                if (_ownsItems)
                    (item as IDisposable)?.Dispose();
            }
            CollectionChanged = null;
            base._DisposeInternal();
        }

        private void _OnChanged(NotifyCollectionChangedAction action, List<T> newItems, List<T> oldItems)
        {
            CollectionChanged?.Invoke(this, new CollectionChangedEventArgs { Action = action, NewItems = newItems, OldItems = oldItems });
            // The property name is the one given to the constructor, or null with the
            // parameterless one.
            _NotifyPropertyChanged(_name);
        }

        private void _Observe(T item, bool observe)
        {
            INotifyPropertyChanged observed = item as INotifyPropertyChanged;
            // Items are observed only when observeItems is set and the item implements
            // INotifyPropertyChanged.
            if (!_observeItems || observed == null)
                return;
            if (observe)
                observed.PropertyChanged += _OnItemPropertyChanged;
            else
                observed.PropertyChanged -= _OnItemPropertyChanged;
        }

        private void _OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An item's change is passed on with its own arguments, under the item's property
            // name.
            _NotifyPropertyChanged(e);
        }
    }
}
