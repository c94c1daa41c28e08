/// <summary>
/// A model object that takes over the values of a newer copy of itself.
/// </summary>
public interface IAssignable
{
    void Assign(object newData);
}
