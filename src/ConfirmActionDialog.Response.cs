using Mineria.Network;

public sealed partial class ConfirmActionDialog
{
    // The reply to a switch of player (also the new account of AccountListControl and CooldownPanel's sync): the
    // busy mark taken at sending closes; the reply's player becomes the current one and the game starts over from
    // the splash scene with it.
    internal static void _onDisbandResponse(Account account, MoveResponse response)
    {
        account.CloseDialog();
        if (!BaseResponse.SUCCESS(response))
        {
            MessageBox2.ShowBriefly(response);
            return;
        }
        PlayerState.Current = response.Player;
        ServiceHub.Scene.SplashScene.Restart();
    }
}
