using System;

namespace Mineria.Data
{
    /// <summary>
    /// CollectionChanged is raised after the change has been applied to the collection.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        event EventHandler<CollectionChangedEventArgs> CollectionChanged;
    }
}
