using System.Collections.Generic;

public sealed partial class GuildMemberDialog
{
    // o is the member's rank's index in ranks, cr the one chosen; choosing another sends the change.
    void _OnRankSelectorClosed( List<int> ranks, ChangeRankSelector selector, int o, int cr ) {
        CloseDialog();
        if ( cr != o ) {
            _ChangeRank( ranks[ cr ] );
        }
    }

    // The member's row shows the new rank, and an alert tells of the promotion or demotion, as the kick's reply tells of the kick.
    void _OnChangeRankReply( int newRank, bool isPromotion, BetaRecord response, PropertyChange change ) {
        if ( BaseResponse.SUCCESS( response ) ) {
            _GuildMemberData.GuildRank = newRank;
            _PrevDialog.ShowRank( _GuildMemberData );
            MessageBox2.ShowBriefly( string.Format( Localization.Get( isPromotion ? "GUI_GUILD_ALERT_PROMOTE_GUILD_MEMBER" : "GUI_GUILD_ALERT_DEMOTE_GUILD_MEMBER" ), _GuildMemberData.Name ) );
        } else if ( response != null ) {
            MessageBox2.ShowBriefly( (ServerErrorCode)response.Error.Id );
        }
    }

    // The busy mark taken at the send goes with the reply.
    void _OnGiftPassReply( Account giftPass, BuildResponse response, PropertyChange change ) {
        giftPass.CloseDialog();
        if ( response != null && !BaseResponse.SUCCESS( response ) ) {
            MessageBox2.ShowBriefly( (ServerErrorCode)response.Error.Id );
        }
    }
}
