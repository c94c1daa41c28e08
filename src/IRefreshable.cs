/// <summary>
/// Internal contract with one parameterless Refresh method returning nothing.
/// </summary>
internal interface IRefreshable {
    void Refresh();
}
