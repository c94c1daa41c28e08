using System;
using System.Collections;

namespace Mineria.Data
{
    /// <summary>
    /// What a collection change did, with the items added (NewItems) and taken out (OldItems), each a List of the item type.
    /// </summary>
    public sealed class CollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedAction Action;
        public IList NewItems;
        public IList OldItems;
    }
}
