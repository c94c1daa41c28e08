/// <summary>
/// Handles push 700 (the player's city changed): asks the server for the player's state again.
/// </summary>
public sealed class CityPushHandler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(700, null);
        }
    }
}
