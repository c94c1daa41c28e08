/// <summary>
/// Generic contract with one method that returns an array of T.
/// </summary>
public interface IArrayProvider<T> {
    T[] GetItems();
}
