public sealed partial class ArmyActionDialog
{
    /// <summary>
    /// Each member's value is its declared position, from Assist 0 to Combat 6.
    /// </summary>
    public enum ArmyAction
    {
        Assist,
        ForceAssist,
        Locate,
        Portal,
        Recall,
        Rush,
        Combat
    }
}
