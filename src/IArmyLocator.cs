/// <summary>
/// Internal contract whose single method returns an ISlot instance.
/// </summary>
internal interface IArmyLocator {
    ISlot GetSlot();
}
