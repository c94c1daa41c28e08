/// <summary>
/// Contract that supplies one long value through a parameterless getter method.
/// </summary>
public interface ILongSource {
    long GetValue();
}
