/// <summary>
/// Handles push 703 (the player's guild changed): asks the server for the player's state again.
/// </summary>
public sealed class GuildPushHandler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(703, null);
        }
    }
}
