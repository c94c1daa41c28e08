/// <summary>
/// Handles push 702 (a part of the player's state changed): asks the server for the player's state again.
/// </summary>
public sealed class Push702Handler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(702, null);
        }
    }
}
