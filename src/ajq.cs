/// <summary>
/// Drops the armies of the player about to be replaced, so the views watching them let them go.
/// </summary>
public static class ajq
{
    public static void ozw()
    {
        PlayerState.Current.Report.Armies.Clear();
    }
}
