/// <summary>
/// Int-backed item actions numbered zero to three, ending with multiple use.
/// </summary>
public enum ItemAction : int {
    Use = 0,
    Equip = 1,
    Destroy = 2,
    Use_Multiple = 3,
}
