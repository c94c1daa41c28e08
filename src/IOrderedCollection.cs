/// <summary>
/// Countable collection contract whose indexer is named Element and which can merge with another
/// collection, plus a generic single-argument Callback delegate.
/// </summary>
public interface IOrderedCollection<T> {
    int Count { get; }
    [System.Runtime.CompilerServices.IndexerName("Element")]
    T this[int index] {
        get;
        set;
    }
    IOrderedCollection<T> Merge(IOrderedCollection<T> other);
}
public delegate void Callback<T>(T value);
