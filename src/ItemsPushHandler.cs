/// <summary>
/// Handles push 706 (the player's items changed): asks the server for the player's state again.
/// </summary>
public sealed class ItemsPushHandler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(706, null);
        }
    }
}
