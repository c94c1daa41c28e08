/// <summary>
/// Declares an OnUpdate callback, a delegate that turns an Item into a name string, and a struct of
/// four uint words.
/// </summary>
public interface IUpdatable {
    void OnUpdate();
}
public delegate string ItemNameResolver(ServiceHub.Model.Item item);
internal struct HashBlock {
    public uint Word0;
    public uint Word1;
    public uint Word2;
    public uint Word3;
}
