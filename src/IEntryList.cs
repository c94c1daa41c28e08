/// <summary>
/// Collection contract with change notifications that adds and removes item arrays, unit records,
/// keyed amounts and handlers, and reports length, capacity, version and revision.
/// </summary>
public interface IEntryList : Mineria.Data.INotifyCollectionChanged {
    int Length();
    int Capacity();
    int Version();
    int Revision();
    void Add(InventoryItem[] items, int count, string source);
    long Add(InventoryItem[] items, int count, string source, int flags);
    void Add(IUnitRecord record);
    void Remove(IUnitRecord record);
    void Add(string key, int amount);
    void Add(int id, string key, int amount);
    void Add(System.Action handler);
    void Remove(System.Action handler);
    /// <summary>
    /// Unlike Version and Revision, Length and Capacity also have overloads that take an Action.
    /// </summary>
    void Length(System.Action handler);
    void Capacity(System.Action handler);
    void Add(InventoryHandler handler);
    void Remove(InventoryHandler handler);
}
