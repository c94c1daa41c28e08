using Mineria.Network;

/// <summary>
/// Handles a login refused because this device no longer holds the account: the player is let go
/// and a message box says so; its OK starts the game over.
/// </summary>
public static class DeviceNotFound
{
    public static void Handle()
    {
        PlayerState.Current = null;
        MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(ServerErrorCode.ERROR_USER_DEVICE_NOT_FOUND), ServiceHub.Scene.SplashScene.GetRebootAction(), true);
    }
}
