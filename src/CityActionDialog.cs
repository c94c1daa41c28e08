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
        ContinentData.ShowMainCity(targetPlayer);
    }
    void ShowDetails() {
        // Open the lord details of the target
        CloseDialog();
        LordInfoViewer.ShowProfile(ServiceHub.Model.LordInfo.FromUser(targetPlayer));
    }
    void SendGift() {
        // Send the target a gift message
        CloseDialog();
        ArenaMessageBuilder.Open(parentDialog.Host, targetPlayer);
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
        this.SetTitle(Localization.Get("UserOptionDialog.NAME"));
        List<ButtonDialog.ButtonEntry> buttons = new List<ButtonDialog.ButtonEntry>();
        buttons.AddRange(new[] {
            new ButtonDialog.ButtonEntry {
                // The open-city button is shown only while user.create is true.
                TextKey = "UserOptionDialog.OPEN_CITY",
                Clicked = OpenCity,
                Setup = (go) => { go.SetActive(user.create); }
            },
            new ButtonDialog.ButtonEntry {
                TextKey = "UserOptionDialog.DETAILS",
                Clicked = ShowDetails
            },
            new ButtonDialog.ButtonEntry {
                TextKey = "UserOptionDialog.SEND_GIFT",
                Clicked = SendGift
            },
            new ButtonDialog.ButtonEntry {
                TextKey = PlayerState.Current.IsFavourite(targetPlayer.PlayerId) ? "UserOptionDialog.BTN_REMOVE_TO" :  "UserOptionDialog.BTN_ADD_TO",
                Clicked = ToggleFriend
            }
        });
        this.PlaceButtons(rect, ButtonDialog.CreateButtons(DialogObject, buttons.ToArray()), 16, 12, 20, 6, ButtonDialog.ButtonLayout.Left);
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
