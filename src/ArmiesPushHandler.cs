/// <summary>
/// Handles push 701 (the player's armies changed): asks the server for the player's state again.
/// </summary>
public sealed class ArmiesPushHandler : IChangeNotifier
{
    public void Notify(PropertyChange change)
    {
        if (PlayerState.Current != null)
        {
            PlayerState.Current.RefreshState(701, null);
        }
    }
}
