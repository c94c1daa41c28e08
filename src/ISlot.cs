/// <summary>
/// Internal slot contract that checks for emptiness, reads content as object, or clears it.
/// </summary>
internal interface ISlot {
    bool IsEmpty();
    object GetContent();
    void Clear();
}
