/// <summary>
/// Drops the armies of the player about to be replaced, so the views watching them let them go.
/// </summary>
public static class ReplacedPlayer
{
    public static void DropArmies()
    {
        PlayerState.Current.Report.Armies.Clear();
    }
}
