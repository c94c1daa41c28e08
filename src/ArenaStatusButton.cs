/*
 * Drives a main-menu arena button. On every GUI update it decides whether the button is visible,
 * what its value label says and in which color. On a click it opens the matching arena dialog. The
 * constructor hooks the click listener and registers with UpdateManager's eGUI group, and disposal
 * unregisters, so those two steps must stay paired. OnUpdate and OnClick check arena states in
 * nearly the same order (tournament, solo signup, guild signup, solo faction selection, guild
 * faction selection), all read from PlayerState.Current. A new-arena prompt is opened at most once
 * per instance through ConfirmDialog2, with an ArenaPromptContext handing the continent and this
 * button to its callback.
 */
using Mineria.Data;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;
using UnityEngine;

public sealed partial class ArenaStatusButton : DisposableObject, IUpdatable
{
    /// <summary>
    /// Root of the button. It is hidden at the start of every update and shown again only when an
    /// arena state matches.
    /// </summary>
    private GameObject buttonObject;
    /// <summary>
    /// Child named "Value" that shows a countdown or signup text. It may be missing, so every write
    /// checks it first.
    /// </summary>
    private UILabel valueLabel;
    /// <summary>
    /// Released on dispose and at the start of each click through PrefabUtils.ReleaseObject, which
    /// takes the field by reference.
    /// </summary>
    private ArenaDialog arenaDialog;
    /// <summary>
    /// Once true, this instance raises no more new-arena prompts, even if the stored PlayerPrefs
    /// flag is still zero.
    /// </summary>
    private bool bubbleShown;

    /// <summary>
    /// Expects a GameObject with a "Value" child. After construction, OnUpdate runs every GUI frame
    /// until the object is disposed.
    /// </summary>
    public ArenaStatusButton(GameObject a)
    {
        this.buttonObject = a;
        this.valueLabel = a.GetChild<UILabel>("Value");
        a.GetEventListener().onClick = new UIEventListener.VoidDelegate(this.OnClick);
        UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.eGUI);
    }

    /// <summary>
    /// Undoes the constructor's registration so OnUpdate stops being called, then drops the dialog
    /// reference.
    /// </summary>
    protected override void _DisposeInternal()
    {
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.eGUI);
        PrefabUtils.ReleaseObject<ArenaDialog>(ref this.arenaDialog);
    }

    /// <summary>
    /// Rebuilds visibility from scratch each frame by hiding the button and then showing it in the
    /// first state branch that matches. If no branch matches, the continent is a tutorial, or there
    /// is no player state, the button stays hidden.
    /// </summary>
    public void OnUpdate()
    {
        // Unity treats a destroyed GameObject as false, so a button that has been torn down is
        // skipped.
        if (!base.IsDisposed && this.buttonObject)
        {
            this.buttonObject.SetActive(false);
            if ((PlayerState.Current != null) && !PlayerState.Current.Continent.IsTutorial)
            {
                // A new context is built every frame, but it only matters when a prompt opens,
                // because the prompt's callback keeps it.
                ArenaPromptContext context = new ArenaPromptContext();
                context.owner = this;
                context.continent = PlayerState.Current.CurrentContinent;
                // The tournament branch is checked before every signup branch. A null Arena falls
                // through to the signup checks.
                if ((context.continent.Arena != null) && context.continent.Arena.HasTournament(PlayerState.Current.Faction))
                {
                    if (!this.bubbleShown)
                    {
                        object[] objArray;
                        objArray = new object[] { context.continent.Id, PlayerState.Current.Faction };
                        // PlayerPrefs.GetInt returns 0 for a missing key, so the prompt shows
                        // until a nonzero value is stored under this key. Example: continent Id 3
                        // and faction 2 give the key DailyPVP_Bubble_c3_s2.
                        if (PlayerPrefs.GetInt(string.Format("DailyPVP_Bubble_c{0}_s{1}", objArray)) == 0)
                        {
                            // Set before the dialog opens so the next frame does not open it a
                            // second time.
                            this.bubbleShown = true;
                            ConfirmDialog2.Open(Localization.Get("mainmenu_new"), Localization.Get("DailyFfaTournaments_NewFfaTournamentsAreAvailableToday"))
                                .SetCallback(new ConfirmDialog2.ButtonCallback(context.OnTournamentPromptClosed));
                        }
                    }
                    this.buttonObject.SetActive(true);
                    if (this.valueLabel)
                    {
                        // Signup-open is tested before running. If neither holds, the label keeps
                        // whatever text and color it showed last.
                        if (context.continent.Arena.IsTournamentSignupOpen(PlayerState.Current.Faction))
                        {
                            this.valueLabel.color = DialogHelper.GetBlueColor();
                            this.valueLabel.text = TimeFormatter.FormatDuration((float) context.continent.Arena.GetTournamentSignupTimeLeft(PlayerState.Current.Faction));
                        }
                        else if (context.continent.Arena.IsTournamentRunning(PlayerState.Current.Faction))
                        {
                            this.valueLabel.color = Color.red;
                            this.valueLabel.text = TimeFormatter.FormatDuration((float) context.continent.Arena.GetTournamentTimeLeft(PlayerState.Current.Faction));
                        }
                    }
                }
                else if ((PlayerState.Current.GuildInfo == null) && PlayerState.Current.IsArenaSignupEnabled)
                {
                    // Solo signup applies only to players without GuildInfo. Its key uses the
                    // arena cycle and day, so cycle 12, day 4 gives DailyPVP_Bubble_c12_d4, and a
                    // new day produces a new key.
                    if (!this.bubbleShown)
                    {
                        object[] objArray2;
                        // Reads the arena of Continent, while the tournament check above used
                        // CurrentContinent.
                        objArray2 = new object[] { PlayerState.Current.Continent.Arena.CycleId, PlayerState.Current.Continent.Arena.DayId };
                        if (PlayerPrefs.GetInt(string.Format("DailyPVP_Bubble_c{0}_d{1}", objArray2)) == 0)
                        {
                            this.bubbleShown = true;
                            ConfirmDialog2.Open(Localization.Get("mainmenu_new"), Localization.Get("DailyPvx_SoloCanSignupForDailyBattle"))
                                .SetCallback(new ConfirmDialog2.ButtonCallback(context.OnSoloPromptClosed));
                        }
                    }
                    this.buttonObject.SetActive(true);
                    if (this.valueLabel)
                    {
                        // The blue countdown appears only while signed up with time left above
                        // zero. Otherwise the label shows the cream signup text.
                        if (PlayerState.Current.IsArenaSignedUp && (PlayerState.Current.ArenaSignupTime > 0f))
                        {
                            this.valueLabel.color = DialogHelper.GetBlueColor();
                            this.valueLabel.text = TimeFormatter.FormatDuration(PlayerState.Current.ArenaSignupTime);
                        }
                        else
                        {
                            this.valueLabel.color = DialogHelper.GetCreamColor();
                            this.valueLabel.text = Localization.Get("mainmenu_soloarenasignup");
                        }
                    }
                }
                else if ((PlayerState.Current.CurrentGuild != null) && PlayerState.Current.CurrentGuild.IsArenaSignupEnabled)
                {
                    // Same flow as the solo branch, but driven by CurrentGuild's continent arena.
                    // The key format is shared with the solo branch, so one stored flag covers
                    // both for the same cycle and day.
                    if (!this.bubbleShown)
                    {
                        object[] objArray3;
                        objArray3 = new object[] { PlayerState.Current.CurrentGuild.Continent.Arena.CycleId, PlayerState.Current.CurrentGuild.Continent.Arena.DayId };
                        if (PlayerPrefs.GetInt(string.Format("DailyPVP_Bubble_c{0}_d{1}", objArray3)) == 0)
                        {
                            this.bubbleShown = true;
                            ConfirmDialog2.Open(Localization.Get("mainmenu_new"), Localization.Get("DailyPvx_SoloCanSignupForDailyBattle"))
                                .SetCallback(new ConfirmDialog2.ButtonCallback(context.OnGuildPromptClosed));
                        }
                    }
                    this.buttonObject.SetActive(true);
                    if (this.valueLabel)
                    {
                        if (PlayerState.Current.CurrentGuild.IsArenaSignedUp && (PlayerState.Current.CurrentGuild.ArenaSignupTime > 0f))
                        {
                            this.valueLabel.color = DialogHelper.GetBlueColor();
                            this.valueLabel.text = TimeFormatter.FormatDuration(PlayerState.Current.CurrentGuild.ArenaSignupTime);
                        }
                        else
                        {
                            this.valueLabel.color = DialogHelper.GetCreamColor();
                            this.valueLabel.text = Localization.Get("mainmenu_soloarenasignup");
                        }
                    }
                }
                else if ((PlayerState.Current.GuildInfo == null) && PlayerState.Current.IsArenaFactionSelectionEnabled)
                {
                    // Faction selection shows an orange countdown and opens no prompt.
                    this.buttonObject.SetActive(true);
                    if (this.valueLabel)
                    {
                        this.valueLabel.color = DialogHelper.GetOrangeColor();
                        this.valueLabel.text = TimeFormatter.FormatDuration(PlayerState.Current.ArenaFactionSelectionTime);
                    }
                }
                else if ((PlayerState.Current.CurrentGuild != null) && PlayerState.Current.CurrentGuild.IsArenaFactionSelectionEnabled)
                {
                    // Guild version of the faction-selection countdown, using the guild's own
                    // timer.
                    this.buttonObject.SetActive(true);
                    if (this.valueLabel)
                    {
                        this.valueLabel.color = DialogHelper.GetOrangeColor();
                        this.valueLabel.text = TimeFormatter.FormatDuration(PlayerState.Current.CurrentGuild.ArenaFactionSelectionTime);
                    }
                }
                // Runs after the branch checks whenever a non-tutorial player state exists, even
                // when no branch matched.
                PlayerState.Current.ResetChanges();
            }
        }
    }

    /// <summary>
    /// Routes a click by arena state. Without player state, or on a tutorial continent, nothing
    /// opens.
    /// </summary>
    private void OnClick(GameObject a)
    {
        // Runs before the state checks, so a held dialog is released even when the click then does
        // nothing.
        PrefabUtils.ReleaseObject<ArenaDialog>(ref this.arenaDialog);
        if (PlayerState.Current != null)
        {
            if (!PlayerState.Current.Continent.IsTutorial)
            {
                Continent continent;
                continent = PlayerState.Current.CurrentContinent;
                if ((continent.Arena != null) && continent.Arena.HasTournament(PlayerState.Current.Faction))
                {
                    ArenaInfoDialog.Show();
                }
                else if ((PlayerState.Current.GuildInfo != null) || !PlayerState.Current.IsArenaSignupEnabled)
                {
                    // Reached when the player has GuildInfo or solo signup is off. A guild that
                    // has not signed up gets the signup prompt, and a signed-up guild gets the
                    // guild dialog's signup page.
                    if ((PlayerState.Current.CurrentGuild != null) && PlayerState.Current.CurrentGuild.IsArenaSignupEnabled)
                    {
                        if (!PlayerState.Current.CurrentGuild.IsArenaSignedUp)
                        {
                            ArenaSignupPrompt.Show();
                        }
                        else
                        {
                            ServiceHub.GUI.Dialog.GuildDialog.Show(null, PlayerState.Current.CurrentGuild).SelectPage("GuildDialogArenaSignupPage");
                        }
                    }
                    else if ((PlayerState.Current.GuildInfo == null) && PlayerState.Current.IsArenaFactionSelectionEnabled)
                    {
                        // Guildless faction selection opens the faction page through
                        // ArenaMessageBuilder with the player state instead of a guild.
                        ArenaMessageBuilder.Open(null, PlayerState.Current).SelectPage("GuildDialogChangeFactionSelectPage");
                    }
                    else if ((PlayerState.Current.CurrentGuild != null) && PlayerState.Current.CurrentGuild.IsArenaFactionSelectionEnabled)
                    {
                        ServiceHub.GUI.Dialog.GuildDialog.Show(null, PlayerState.Current.CurrentGuild).SelectPage("GuildDialogChangeFactionSelectPage");
                    }
                }
                else
                {
                    // Guildless player with solo signup enabled: prompt if not yet signed up,
                    // otherwise the signup page.
                    if (!PlayerState.Current.IsArenaSignedUp)
                    {
                        ArenaSignupPrompt.Show();
                    }
                    else
                    {
                        ArenaMessageBuilder.Open(null, PlayerState.Current).SelectPage("GuildDialogArenaSignupPage");
                    }
                }
            }
        }
    }

    private sealed partial class ArenaPromptContext
    {
        /// <summary>
        /// Continent read when the context was built, kept for the prompt callback.
        /// </summary>
        internal Continent continent;
        /// <summary>
        /// Button that built the context, so the callback can reach its state.
        /// </summary>
        internal ArenaStatusButton owner;

        public ArenaPromptContext()
        {
        }
    }
}
