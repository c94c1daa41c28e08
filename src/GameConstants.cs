/// <summary>
/// Fixed figures of the game's rules.
/// </summary>
public static class GameConstants
{
    /// <summary>Energy counts seconds of work; it is shown in minutes.</summary>
    public const float TimeToEnergyRatio = 60f;
}
