/// <summary>
/// Message output contract that accepts a source as IUnitTextSource or string, and plain, warning,
/// error or info messages.
/// </summary>
public interface IMessageChannel {
    void SetSource(IUnitTextSource source);
    void SetSource(string source);
    void AddMessage(string message);
    void ShowWarning(string message);
    void ShowError(string message);
    void ShowInfo(string message);
}
