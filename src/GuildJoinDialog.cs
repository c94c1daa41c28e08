/*
 * Light-dismiss popup listing actions for one guild: a join or apply button chosen by the guild's
 * JoinType, plus an inspect button. Open creates it under the dialog root and passes area, guild
 * and host, which _InitializeDialog stores before building and placing the buttons. Each handler
 * closes the popup first, then acts on the stored guild.
 */
using Mineria.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class GuildJoinDialog : ButtonDialog
{
    /// <summary>
    /// Owning dialog. Its Host becomes the parent of the guild dialog opened by Inspect.
    /// </summary>
    private UIDialog hostDialog;
    private ContinentData guildData;

    public GuildJoinDialog()
    {
    }

    /// <summary>
    /// GuildInfo is checked again when clicked, so a player who joined a guild since the popup
    /// opened gets the already-joined message instead of a request being sent.
    /// </summary>
    private void OnJoinClicked()
    {
        this.CloseDialog();
        if (PlayerState.Current.GuildInfo != null)
        {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_GUILD_ALREADY_JOINED);
        }
        else
        {
            ContinentData.RequestJoin(this.guildData, null);
        }
        return;
    }

    private void OnApplyClicked()
    {
        this.CloseDialog();
        if (PlayerState.Current.GuildInfo != null)
        {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_GUILD_ALREADY_JOINED);
        }
        else
        {
            ContinentData.RequestJoin(this.guildData);
        }
        return;
    }

    private void OnInspectClicked()
    {
        this.CloseDialog();
        ServiceHub.GUI.Dialog.GuildDialog.Show(this.hostDialog.Host, this.guildData);
        return;
    }

    protected void _InitializeDialog(Rect area, ContinentData guild, UIDialog host)
    {
        base._backgroundMode = UIDialog.BackgroundMode.LightDismiss;
        base._fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
        this.hostDialog = host;
        this.guildData = guild;
        this.SetTitle(Localization.Get("GuildDialogInvitePageSubjectText"));
        List<ButtonEntry> list = new List<ButtonEntry>();
        // JoinType 0 adds Join and 1 adds Apply. Any other value adds neither, which leaves only
        // Inspect.
        switch (guild.JoinType)
        {
            case 0:
                list.Add(new ButtonEntry { 
                    TextKey = "GuildDialogInvitePageJoinButtonText",
                    Clicked = new System.Action(this.OnJoinClicked),
                    Setup = new Callback<GameObject>(this.SetupJoinButton)
                });
                break;

            case 1:
                list.Add(new ButtonEntry { 
                    TextKey = "GuildDialogInvitePageApplyButtonText",
                    Clicked = new System.Action(this.OnApplyClicked),
                    Setup = new Callback<GameObject>(this.SetupApplyButton)
                });
                break;
        }
        // Inspect is added for every JoinType and always comes last.
        list.AddRange(new ButtonEntry[] { new ButtonEntry { 
            TextKey = "SG_Inspect",
            Clicked = new System.Action(this.OnInspectClicked)
        } });
        this.PlaceButtons(area, ButtonDialog.CreateButtons(base.DialogObject, list.ToArray()), 16f, 12f, 20f, 6f, ButtonLayout.Vertical);
    }

    public static GuildJoinDialog Open(Rect area, ContinentData guild, UIDialog host)
    {
        // The argument array follows the parameter order of _InitializeDialog: area, guild, host.
        return UIDialog.CreateDialog<GuildJoinDialog>(DialogHelper.GetRootObject(), "Guild_Dialog_Base_v7", new object[] { area, guild, host });
    }

    private void SetupJoinButton(GameObject a)
    {
        // Grayed out when the player already has GuildInfo or the guild's faction differs from the
        // player's.
        a.Grayscale((PlayerState.Current.GuildInfo != null) || (this.guildData.Faction != PlayerState.Current.Faction));
    }

    private void SetupApplyButton(GameObject a)
    {
        // Uses the same grayscale rule as the join button.
        a.Grayscale((PlayerState.Current.GuildInfo != null) || (this.guildData.Faction != PlayerState.Current.Faction));
    }
}
