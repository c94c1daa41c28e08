/// <summary>
/// Handles push 705 (a part of the player's state changed): asks the server for the player's state again.
/// </summary>
public sealed class Push705Handler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(705, null);
        }
    }
}
