/// <summary>
/// Saves the player's notification settings.
/// </summary>
public sealed class SaveNotificationSettingsCommand : CommandBase<BuildRequest, BuildResponse>
{
    public SaveNotificationSettingsCommand() : base(143, "bai")
    {
    }
}
