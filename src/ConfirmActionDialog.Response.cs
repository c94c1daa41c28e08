using Mineria.Network;

public sealed partial class ConfirmActionDialog
{
    // The reply to the switch to the chosen player: the busy mark taken at sending closes; that player becomes
    // the current one and the game starts over from the splash scene with it.
    private void _onDisbandResponse(Account account, MoveResponse response)
    {
        account.CloseDialog();
        if (!BaseResponse.SUCCESS(response))
        {
            MessageBox2.cfz(response);
            return;
        }
        PlayerState.Current = response.ddc;
        ServiceHub.Scene.SplashScene.Restart();
    }
}
