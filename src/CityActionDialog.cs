using Mineria.GUI;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Menu of actions on another player.
/// </summary>
public sealed class CityActionDialog : ButtonDialog {
    UIDialog parentDialog;
    PlayerState targetPlayer;
    /// <summary>
    /// Creates a new dialog object.
    /// </summary>
    public CityActionDialog() { }
    /// <summary>
    /// Every action closes this menu before acting on targetPlayer.
    /// </summary>
    void OpenCity() {
        // Open the user's main city
        CloseDialog();
        ContinentData.gdb(targetPlayer);
    }
    void ShowDetails() {
        // Open the lord details of the target
        CloseDialog();
        LordInfoViewer.ShowProfile(ServiceHub.Model.LordInfo.FromUser(targetPlayer));
    }
    void SendGift() {
        // Send the target a gift message
        CloseDialog();
        ArenaMessageBuilder.jbq(parentDialog.Host, targetPlayer);
    }
    void ToggleFriend() {
        // Add/Remove from friend list
        CloseDialog();
        // IsFavourite is checked again at click time. The button label was chosen when the menu was built.
        if (PlayerState.Current.IsFavourite(targetPlayer.PlayerId)) {
            PlayerState.Current.RemoveFavourite(targetPlayer.Name, targetPlayer.PlayerId);
        } else {
            PlayerState.Current.AddFavourite(targetPlayer.Name, targetPlayer.PlayerId);
        }
    }
    /// <summary>
    /// Initializes the dialog.
    /// </summary>
    protected void _InitializeDialog(Rect rect, PlayerState user, UIDialog parent) {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        // SendGift uses parentDialog.Host, so parentDialog is set here.
        parentDialog = parent;
        targetPlayer = user;
        this.lpb(Localization.Get("UserOptionDialog.NAME"));
        List<ButtonDialog.ButtonEntry> buttons = new List<ButtonDialog.ButtonEntry>();
        buttons.AddRange(new[] {
            new ButtonDialog.ButtonEntry {
                // The open-city button is shown only while user.create is true.
                lpi = "UserOptionDialog.OPEN_CITY",
                lpk = OpenCity,
                lpl = (go) => { go.SetActive(user.create); }
            },
            new ButtonDialog.ButtonEntry {
                lpi = "UserOptionDialog.DETAILS",
                lpk = ShowDetails
            },
            new ButtonDialog.ButtonEntry {
                lpi = "UserOptionDialog.SEND_GIFT",
                lpk = SendGift
            },
            new ButtonDialog.ButtonEntry {
                lpi = PlayerState.Current.IsFavourite(targetPlayer.PlayerId) ? "UserOptionDialog.BTN_REMOVE_TO" :  "UserOptionDialog.BTN_ADD_TO",
                lpk = ToggleFriend
            }
        });
        this.lpb(rect, ButtonDialog.lpb(DialogObject, buttons.ToArray()), 16, 12, 20, 6, ButtonDialog.ButtonLayout.Left);
    }
    /// <summary>
    /// Opens the dialog.
    /// </summary>
    /// <param name="rect">The position and size of the dialog to display.</param>
    /// <param name="user">The player the actions apply to.</param>
    /// <param name="parent">Default parent dialog</param>
    /// <returns>A reference to the generated dialog object.</returns>
    public static CityActionDialog Show(Rect rect, PlayerState user, UIDialog parent) {
        return CreateDialog<CityActionDialog>(DialogHelper.GetRootObject(), DialogManager.UIDialogWildMenu, rect, user, parent);
    }
}
