namespace Mineria.HumanInput
{
    /// <summary>
    /// Members keep their declared order, so Start is 0 and Stop is 2.
    /// </summary>
    public enum TouchGesturePhase { Start, Progress, Stop }
}
