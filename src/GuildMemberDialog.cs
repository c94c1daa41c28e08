/*
 * Shows a vertical button menu for one guild member picked from a guild list dialog, offering gift
 * pass, visit, message, rank change and kick actions. Setup finds the local player's own entry in
 * the parent dialog's member list. It adds the gift, rank and kick buttons only when that entry
 * exists and the permission and rank checks pass. Click handlers repeat those checks, then send
 * guild requests whose replies update the parent dialog. Kicking goes through one or two
 * confirmation dialogs before the request is sent.
 */
using System.Collections.Generic;
using Mineria.GUI;
using Mineria.Network;
using ServiceHub.GUI.Dialog;

public sealed partial class GuildMemberDialog : ButtonDialog {
  /// <summary>
  /// Permission codes are passed to HasPermission together with the guild data; a member at
  /// RankLeader can be neither re-ranked nor kicked.
  /// </summary>
  const int PermissionKickMember = 4;
  const int PermissionManageMember = 8;
  const int RankLeader = 5;

  GuildDialog _PrevDialog;
  ListEntry _GuildMemberData;
  /// <summary>
  /// Null when the local player is not found among the parent dialog's members; every privileged
  /// action treats that as no permission.
  /// </summary>
  ListEntry _LocalGuildMemberData;

  public GuildMemberDialog() {
  }
  #region Private Methods
  void _OnClickMessage() {
    CloseDialog();
    _PrevDialog.ShowPlayerPublicProfile( _GuildMemberData );
  }
  void _OnClickVisit() {
    CloseDialog();
    LordInfoViewer.VisitCity( _GuildMemberData.Lord );
  }
  void _OnClickChangeRank() {
    // The caller needs manage permission and a strictly higher rank than the target, the same test
    // used when the button was added.
    if ( _LocalGuildMemberData != null
      && PlayerState.Current.HasPermission( _PrevDialog.Data, PermissionManageMember )
      && _LocalGuildMemberData.GuildRank > _GuildMemberData.GuildRank
    ) {
      List<int> ranks = new List<int>();

      // Builds the choices in descending order from just below the caller's rank down to 0, and a
      // leader (rank 5) also gets 5 at the front. For a rank 4 caller the list is 3, 2, 1, 0.
      for ( int i = 0; i < 5; i++ ) {
        if ( _LocalGuildMemberData.GuildRank > i ) {
          ranks.Insert( 0, i );
        }
      }
      if ( _LocalGuildMemberData.GuildRank == 5 ) {
        ranks.Insert( 0, 5 );
      }
      // The start index selects the member's current rank in the descending list: caller rank 4
      // and member rank 2 give 4 - 2 - 1 = 1, which holds the entry 2.
      ChangeRankSelector.Create( ranks.ToArray(), ranks.Count - _GuildMemberData.GuildRank - 1 )
        .OnDialogClosed += ( d, o, cr ) => _OnRankSelectorClosed( ranks, d, o, cr );
    } else {
      CloseDialog();
      MessageBox2.ShowBriefly( ServerErrorCode.ERROR_GUILD_NO_PERMISSION );
    }
  }

  void _ChangeRank( int newRank ) {
    // Compared with the rank held when the request is sent, then handed to the reply handler with
    // the new rank.
    bool isPromotion = newRank > _GuildMemberData.GuildRank;
    new GuildMemberChangeRankRequest().Send( new AlphaRecord() {
      gid = _PrevDialog.Data.gid,
      lordId = _GuildMemberData.lord,
      gRank = newRank
    } ).SetCallback( ( res_, f ) => _OnChangeRankReply( newRank, isPromotion, res_, f ) );
  }

  void _OnKickMember() {
    CloseDialog();
    if ( _LocalGuildMemberData != null
      && PlayerState.Current.HasPermission( _PrevDialog.Data, PermissionKickMember )
      && _LocalGuildMemberData.GuildRank > _GuildMemberData.GuildRank ) {
      ConfirmDialog2.Open( Localization.Get( "GUI_WINDOW_TITLE_KICK_USER" ), string.Format( Localization.Get( "GUI_WINDOW_BODY_KICK_USER" ), _GuildMemberData.Name ) )
        .SetCallback( _ConfirmKickMember );
    } else {
      MessageBox2.ShowBriefly( ServerErrorCode.ERROR_GUILD_NO_PERMISSION );
    }
  }
  void _ConfirmKickMember( int res ) {
    // 0 is the confirming result. A frozen guild adds a second confirmation before the kick
    // request goes out.
    if ( res == 0 ) {
      if ( _PrevDialog.Data.IsGuildFrozen ) {
        ConfirmDialog2.Open( Localization.Get( MessageFactory.LookupString( 1648888176 ) ), Localization.Get( MessageFactory.LookupString( 1648924421 ) ) )
          .SetCallback( _ConfirmCancelJoin );
      } else {
        OnCancelJoinReply2();
      }
    }
  }

  void _ConfirmCancelJoin( int res ) {
    if ( res == 0 ) {
      OnCancelJoinReply2();
    }
  }

  void _OnClickGiftPass() {
    CloseDialog();
    if ( PlayerState.Current.IsGiftPassEnabled ) {
      // The current account is captured at click time and handed to the reply handler.
      Account giftPass = Account.GetCurrent();
      new GiftPassRequest().Send( new BuildRequest() {
        lordId = _GuildMemberData.lord
      } ).SetCallback( ( res_, f ) => _OnGiftPassReply( giftPass, res_, f ) );
    } else {
      MessageBox2.ShowBriefly( ServerErrorCode.ERROR_USER_GIFT_PASS_DISABLED );
    }
  }

  void _OnKickMemberReply( BetaRecord response, PropertyChange change ) {
    // Failed replies are ignored here; only success shows the alert and drops the member from the
    // parent dialog.
    if ( BaseResponse.SUCCESS( response ) ) {
      MessageBox2.ShowBriefly( string.Format( Localization.Get( "GUI_GUILD_ALERT_REMOVE_GUILD_MEMBER" ), _GuildMemberData.Name ) );
      _PrevDialog.RemoveMember( _GuildMemberData );
    }
  }
  #endregion


  /// <summary>
  /// Sends the kick request for the selected member; both confirmation paths end here.
  /// </summary>
  void OnCancelJoinReply2() {
    new GuildMemberKickRequest().Send( new AlphaRecord() {
      gid = _PrevDialog.Data.gid,
      lordId = _GuildMemberData.lord
    } ).SetCallback( _OnKickMemberReply );
  }
  protected void _InitializeDialog( UnityEngine.Rect position, ListEntry data, GuildDialog prevdialog ) {
    _backgroundMode = BackgroundMode.LightDismiss;
    _fullScreenEffect = FullScreenEffect.Disabled;

    _PrevDialog = prevdialog;
    _GuildMemberData = data;
    // Takes the first member whose lord id matches the local player.
    for ( int i = 0; i < _PrevDialog.Data.Members.Count; i++ ) {
      if ( _PrevDialog.Data.Members[ i ].lord == PlayerState.Current.lid ) {
        _LocalGuildMemberData = prevdialog.Data.Members[ i ];
        break;
      }
    }

    SetTitle( _GuildMemberData.Name );

    var buttons = new List<ButtonEntry>();
    if ( _LocalGuildMemberData != null && !ConfigData.Current.GuildGiftDisabled ) {
      buttons.AddRange( new ButtonEntry[] {
        new ButtonEntry { TextKey = MessageFactory.LookupString( 1648924602 ), Clicked = _OnClickGiftPass }
      } );
    }
    buttons.AddRange( new ButtonEntry[] {        new ButtonEntry { TextKey = "GUI_BTN_VIEW_LORD", Clicked = _OnClickVisit },new ButtonEntry { 
        TextKey = "GUI_BTN_SEND_MESSAGE", Clicked = _OnClickMessage
      }
    } );

    // No rank or kick buttons are offered for a leader.
    if ( _GuildMemberData.GuildRank != RankLeader ) {
      if ( _LocalGuildMemberData != null
        && PlayerState.Current.HasPermission( _PrevDialog.Data, PermissionManageMember )
        && _LocalGuildMemberData.GuildRank > _GuildMemberData.GuildRank ) {
        buttons.Add( new ButtonEntry {
          TextKey = "GUI_BTN_CHANGE_RANK",
          Clicked = _OnClickChangeRank
        } );
      }
      if ( _LocalGuildMemberData != null
        && PlayerState.Current.HasPermission( _PrevDialog.Data, PermissionKickMember )
        && _LocalGuildMemberData.GuildRank > _GuildMemberData.GuildRank ) {
        buttons.Add( new ButtonEntry {
          TextKey = "GUI_BTN_KICK_MEMBER", Clicked = _OnKickMember
        } );
      }
    }

    PlaceButtons( position, CreateButtons( DialogObject, buttons.ToArray() ), 18f, 12f, 20f, 6f, ButtonLayout.Vertical );
  }

  public static GuildMemberDialog Create( UnityEngine.Rect position, ListEntry data, GuildDialog prevdialog ) {
    return CreateDialog< GuildMemberDialog >( DialogHelper.GetRootObject(), 
      "Prefab/!R Guilds/GildMemberDialog", 
      position, data, prevdialog );
  }
}
