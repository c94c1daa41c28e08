/// <summary>
/// Wraps an array whose length, fixed at construction, is Count. Merge copies source items into the
/// leading slots, up to the shorter count, and returns this same instance. For example, capacity 5
/// and a source of 3 fills indices 0 to 2 and leaves indices 3 and 4 unchanged.
/// </summary>
public sealed class FixedArray<I> : IOrderedCollection<I>
{
    public FixedArray(int capacity)
    {
        elements = new I[capacity];
    }

    public int Count
    {
        get { return elements.Length; }
    }

    public I this[int index]
    {
        get { return elements[index]; }
        set { elements[index] = value; }
    }

    public IOrderedCollection<I> Merge(IOrderedCollection<I> source)
    {
        for (int i = 0; i < System.Math.Min(Count, source.Count); ++i)
            this[i] = source[i];
        return this;
    }

    #region Fields
    private I[] elements;
    #endregion
}
