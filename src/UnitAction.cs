/// <summary>
/// Int-backed unit states from Idle at zero to Spying at three.
/// </summary>
public enum UnitAction : int {
    Idle = 0,
    Walk = 1,
    Attack = 2,
    Spying = 3,
}
