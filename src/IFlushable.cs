/// <summary>
/// Contract with a single parameterless Flush method and no return value.
/// </summary>
public interface IFlushable {
    void Flush();
}
