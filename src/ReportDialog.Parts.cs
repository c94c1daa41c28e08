using Mineria.Network;
using ServiceHub.Scene;

public sealed partial class ReportDialog
{
    private sealed partial class ReplayRequestState
    {
        /// <summary>The battle comes back: the battle scene plays it out.</summary>
        internal void OnReplayResponse(ArmyListResponse reply, PropertyChange connection)
        {
            // On success, only the first army is used, so the reply must hold at least one.
            if (!BaseResponse.SUCCESS(reply))
                MessageBox2.ShowBriefly(reply);
            else
                Mineria.GUI.SceneManager.Load(new BattleScene(reply.Armies[0], PlayerState.Current.PlayerId));
        }
    }

    private sealed partial class SendReportRequestState
    {
        /// <summary>The report comes back: its result opens.</summary>
        internal void OnSendReportResponse(ArmyListResponse reply, PropertyChange connection)
        {
            // As with replays, only Armies[0] is read, and a failed reply only shows a brief
            // message.
            if (!BaseResponse.SUCCESS(reply))
                MessageBox2.ShowBriefly(reply);
            else
                BattleResultDialog.ShowBattleResult(reply.Armies[0].hzm, null, PlayerState.Current.PlayerId);
        }
    }
}
