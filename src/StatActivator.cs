/// <summary>
/// Tells the player that a stat of an event reached one of the event's shown stages, by a notice.
/// </summary>
public static class StatActivator
{
    public static void NotifyStage(TimedEventInfo timedEvent, int stage)
    {
        NotificationDialog.Show(Localization.Get(timedEvent.Rules.Name));
    }
}
