/*
 * Drives a panel with two cooldown-gated buttons: one sends an address to IssueCodeCommand, and
 * the other sends the address, password and device data to SyncCommand. The generate cooldown end
 * lives in _generateTime and is mirrored to PlayerPrefs. The sync cooldown comes from
 * CooldownQueryCommand, sent in the constructor, and is kept in requestSyncTime. OnUpdate redraws
 * both buttons from these times and runs every second through UpdateManager while either cooldown
 * is active, unregistering once both have ended. Both clicks need the shared confirm input to be
 * in the Valid state that ValidateInput sets before a confirm dialog opens.
 */
using System;
using UnityEngine;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;

public sealed partial class CooldownPanel : UIControl, IUpdatable
{
    UIConfirmInput confirmInput;
    UIInput passwordInput;
    UISprite generateSprite;
    UILabel generateLabel;
    Collider generateCollider;
    /// <summary>
    /// Null until first read; GetCooldownEnd then loads it from PlayerPrefs, defaulting to the
    /// current UTC time, which counts as no cooldown.
    /// </summary>
    DateTime? _generateTime;
    UISprite syncSprite;
    UILabel syncLabel;
    Collider syncCollider;
    /// <summary>
    /// Server-reported time of the last sync request; zero ticks means none. The sync button stays
    /// disabled until DailyRewardHours have passed since this time.
    /// </summary>
    DateTime requestSyncTime;
    /// <summary>
    /// Static and assigned only while null, so a single delegate is created and shared by every
    /// panel.
    /// </summary>
    static UIConfirmInput.UIConfirmInputValidator buttonValidator;

    public CooldownPanel(GameObject ui, UIDialog dialog)
        : base(MessageFactory.LookupString(1648887209), ui)
    {
        Vector2 screenSize = ScreenInfo.GetSize();
        UIWidget panel = MineriaExtensions.GetChild<UIWidget>(UIObject, MessageFactory.LookupString(1648918057));
        // Width is the screen width minus 580. The vertical position comes from the panel and
        // screen heights: a 400-high panel on a 1080 screen gives y = (400 - 1080 + 128) / -2 =
        // 276.
        panel.width = (int)(screenSize.x - 580f);
        panel.transform.localPosition = new Vector3(0f, (panel.height - screenSize.y + 128f) / -2f, 0f);

        MineriaExtensions.GetChild<UILabel>(UIObject, MessageFactory.LookupString(1648887113)).text =
            TimeFormatter.Format(MessageFactory.LookupString(1648887165), new object[] { ConfigData.Current.DailyRewardHours });

        passwordInput = MineriaExtensions.GetChild<UIInput>(panel, MessageFactory.LookupString(1648886523));
        confirmInput = new UIConfirmInput(MineriaExtensions.GetChild<UIInput>(panel, MessageFactory.LookupString(1648886269)));
        if (buttonValidator == null)
            buttonValidator = ValidateInput;
        confirmInput.SetValidator(buttonValidator);

        generateCollider = MineriaExtensions.GetChild<Collider>(panel, MessageFactory.LookupString(1648886523), MessageFactory.LookupString(1648887046));
        generateSprite = MineriaExtensions.GetChild<UISprite>(panel, MessageFactory.LookupString(1648886523), MessageFactory.LookupString(1648887046));
        generateLabel = MineriaExtensions.GetChild<UILabel>(panel, MessageFactory.LookupString(1648886523), MessageFactory.LookupString(1648887046), MessageFactory.LookupString(1648886201));
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(panel, MessageFactory.LookupString(1648886523), MessageFactory.LookupString(1648887046))).onClick = OnGenerateClick;

        syncCollider = MineriaExtensions.GetChild<Collider>(panel, MessageFactory.LookupString(1648887100));
        syncSprite = MineriaExtensions.GetChild<UISprite>(panel, MessageFactory.LookupString(1648887100));
        syncLabel = MineriaExtensions.GetChild<UILabel>(panel, MessageFactory.LookupString(1648887100), MessageFactory.LookupString(1648886201));
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(panel, MessageFactory.LookupString(1648887100))).onClick = OnSyncClick;

        // Asks the server for the last sync time; OnCooldownResponse stores it and starts
        // per-second updates if that time is still inside the window.
        CommandBase<MoveRequest, MoveResponse> command = new CooldownQueryCommand().Send(new MoveRequest { UserId = PlayerState.Current.lid });
        command.SetCallback(OnCooldownResponse);

        // Draws both buttons once now; the first GetCooldownEnd inside may itself register the
        // per-second callback.
        OnUpdate();
    }

    protected DateTime GetCooldownEnd()
    {
        // The first access loads the stored end through SetCooldownEnd, which also calls OnUpdate.
        // That nested call does not load again because _generateTime is assigned before OnUpdate
        // runs.
        if (!_generateTime.HasValue)
            SetCooldownEnd(DataSerializer.Deserialize<DateTime>(PlayerPrefs.GetString(MessageFactory.LookupString(1648886094), MineriaExtensions.ToJson(DateTime.UtcNow))));
        return _generateTime.Value;
    }

    protected void SetCooldownEnd(DateTime newTime)
    {
        _generateTime = newTime;
        // Stored as JSON under a fixed key, so a cooldown started earlier is restored by
        // GetCooldownEnd in a new panel.
        PlayerPrefs.SetString(MessageFactory.LookupString(1648886094), MineriaExtensions.ToJson(newTime));
        OnUpdate();
        // Registration happens only for a future end, after OnUpdate has run; OnUpdate unregisters
        // again once both cooldowns are over.
        if (newTime > DateTime.UtcNow)
            UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
    }

    protected override void _DisposeInternal()
    {
        // Stops the per-second OnUpdate calls before the controls are released.
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
        PrefabUtils.ReleaseObject(ref confirmInput);
        base._DisposeInternal();
    }

    public void OnUpdate()
    {
        // Cleared by either branch that finds a running cooldown, so the callback is dropped only
        // when both buttons end up enabled.
        var isCooldownOver = true;
        if (!this._isDisposed)
        {
            if (this.GetCooldownEnd() > DateTime.UtcNow)
            {
                generateSprite.spriteName = MessageFactory.LookupString(1648886043);
                if (generateCollider.enabled)
                    generateCollider.enabled = false;
                generateLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648886029)), TimeFormatter.Format(this.GetCooldownEnd() -
                    DateTime.UtcNow));
                isCooldownOver = false;
            }
            else
            {
                generateLabel.text = Localization.Get(MessageFactory.LookupString(1648886994));
                generateSprite.spriteName = MessageFactory.LookupString(1648886079);
                if (!generateCollider.enabled)
                    generateCollider.enabled = true;
            }
            // Zero ticks means no sync time was received, so the sync button is enabled.
            if (requestSyncTime.Ticks > 0 &&
                requestSyncTime > DateTime.UtcNow.AddHours(-ConfigData.Current.DailyRewardHours))
            {
                syncSprite.spriteName = MessageFactory.LookupString(1648886043);
                if (syncCollider.enabled)
                    syncCollider.enabled = false;
                // Remaining time is requestSyncTime plus DailyRewardHours minus now; with 24 hours
                // and a request made 20 hours ago, 4 hours remain.
                syncLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648886029)), TimeFormatter.Format(requestSyncTime -
                    DateTime.UtcNow.AddHours(-ConfigData.Current.DailyRewardHours)));
                isCooldownOver = false;
            }
            else
            {
                syncLabel.text = Localization.Get(MessageFactory.LookupString(1648885909));
                syncSprite.spriteName = MessageFactory.LookupString(1648887025);
                if (!syncCollider.enabled)
                    syncCollider.enabled = true;
            }
            if (isCooldownOver)
                UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
        }
    }

    static void ValidateInput(UIConfirmInput input)
    {
        // Empty input becomes Invalid with no message. Non-empty input has its whitespace removed
        // and written back into the field before the checks.
        if (!string.IsNullOrEmpty(input.GetInput().value))
        {
            input.SetState(UIConfirmInput.InputState.Checking);
            input.GetInput().value = MineriaExtensions.RemoveWhitespace(input.GetInput().value);
            // The address already bound to the player, compared case-insensitively, is rejected
            // with its own message.
            if (string.Equals(PlayerState.Current.BoundEmail, input.GetInput().value, StringComparison.OrdinalIgnoreCase))
            {
                input.SetState(UIConfirmInput.InputState.Invalid);
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648887010)));
            }
            else if (TimeFormatter.IsValidAddress(input.GetInput().value.Trim().ToLower()))
                input.SetState(UIConfirmInput.InputState.Valid);
            else
            {
                input.SetState(UIConfirmInput.InputState.Invalid);
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648887257)));
            }
        }
        else
            input.SetState(UIConfirmInput.InputState.Invalid);
    }

    void OnGenerateClick(GameObject go)
    {
        // Requires non-empty input in the Valid state; otherwise the message ValidateInput uses
        // for a rejected format is shown.
        if (!string.IsNullOrEmpty(confirmInput.GetInput().value) && confirmInput.GetState() == UIConfirmInput.InputState.Valid)
            ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648918252)),
                string.Format(Localization.Get(MessageFactory.LookupString(1648918152)), confirmInput.GetInput().value))
                .SetCallback(new ConfirmDialog2.ButtonCallback(OnGenerateConfirmed));
        else
            MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648887257)));
    }

    void OnSyncClick(GameObject go)
    {
        // Same gate as OnGenerateClick, but confirming leads to OnSyncConfirmed.
        if (!string.IsNullOrEmpty(confirmInput.GetInput().value) && confirmInput.GetState() == UIConfirmInput.InputState.Valid)
            ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648886914)),
                string.Format(Localization.Get(MessageFactory.LookupString(1648886974)), confirmInput.GetInput().value))
                .SetCallback(new ConfirmDialog2.ButtonCallback(OnSyncConfirmed));
        else
            MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648887257)));
    }

    void OnCooldownResponse(MoveResponse response, PropertyChange change)
    {
        // A failed query leaves requestSyncTime at zero ticks, which OnUpdate treats as no recent
        // sync.
        if (BaseResponse.SUCCESS(response))
        {
            requestSyncTime = response.CooldownTime;
            if (requestSyncTime.Ticks > 0)
            {
                if (requestSyncTime > DateTime.UtcNow.AddHours(-ConfigData.Current.DailyRewardHours))
                    UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
            }
        }
    }

    void OnGenerateConfirmed(int response)
    {
        // Only a response of 0 sends the request; any other value does nothing.
        if (response == 0)
        {
            CommandBase<MoveRequest, MoveResponse> command = new IssueCodeCommand().Send(new MoveRequest
            {
                Address = confirmInput.GetInput().value.Trim().ToLower()
            });
            command.SetCallback(OnIssueResponse);
            // Starts a 120000 ms (two-minute) local cooldown right after sending, without waiting
            // for the reply; OnIssueResponse clears it if the request fails.
            SetCooldownEnd(DateTime.UtcNow.AddMilliseconds(120000));
            MessageBox2.ShowBriefly(string.Format(Localization.Get(MessageFactory.LookupString(1648918114)), confirmInput.GetInput().value));
        }
    }

    void OnSyncConfirmed(int response)
    {
        if (response == 0)
        {
            // The current account is captured in a RequestState whose OnSyncResponse becomes the
            // callback for this request.
            RequestState state = new RequestState();
            state.session = Account.GetCurrent();
            CommandBase<MoveRequest, MoveResponse> command = new SyncCommand().Send(new MoveRequest
            {
                UserId = PlayerState.Current.lid,
                Address = confirmInput.GetInput().value.Trim().ToLower(),
                Password = passwordInput.value,
                Device = DeviceInfo.Capture()
            });
            command.SetCallback(state.OnSyncResponse);
        }
    }

    void OnIssueResponse(MoveResponse response, PropertyChange change)
    {
        // On failure the cooldown end becomes now, and SetCooldownEnd redraws at once, which
        // re-enables the generate button.
        if (!BaseResponse.SUCCESS(response))
            SetCooldownEnd(DateTime.UtcNow);
    }

    private sealed partial class RequestState
    {
        /// <summary>
        /// Account captured by OnSyncConfirmed when the sync request is sent.
        /// </summary>
        internal Account session;

        public RequestState() { }
    }
}
