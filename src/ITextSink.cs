/// <summary>
/// Accepts text through one WriteText method that returns nothing.
/// </summary>
public interface ITextSink {
    void WriteText(string text);
}
