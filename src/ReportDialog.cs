public sealed partial class ReportDialog : ButtonDialog {
    /// <summary>
    /// Source of the report info, replay data and replay-enabled flag that both buttons check.
    /// </summary>
    private GuildHelpService helpService;
    public ReportDialog() {
    }
    /// <summary>
    /// Closes the dialog first, then needs replay enabled plus both replay data and report info
    /// before requesting the report by id; each failing check shows its own brief message.
    /// </summary>
    private void OnReplayClick() {
        CloseDialog();
        if (helpService.IsReplayEnabled) {
            ReportInfo report = helpService.ReportInfo;
            if (helpService.ReplayData != null && report != null) {
                // The state object keeps the dialog and the account current at send time for the
                // response callback.
                ReportDialog.ReplayRequestState state = new ReportDialog.ReplayRequestState();
                state.owner = this;
                state.session = Account.GetCurrent();
                new ReplayService().Send(new UpdateRequest(){Name = report.ReportId}).SetCallback(new CommandBase<UpdateRequest, ArmyListResponse>.Callback(state.OnReplayResponse));
            } else {
                MessageBox2.ShowBriefly(TimeFormatter.Format(MessageFactory.LookupString(1648920259), new object[0]));
            }
        } else {
            MessageBox2.ShowBriefly(TimeFormatter.Format(MessageFactory.LookupString(1648945712), new object[0]));
        }
    }
    /// <summary>
    /// Sends the same request as the replay button but with a different callback, and without the
    /// replay-enabled check.
    /// </summary>
    private void OnSendReportClick() {
        CloseDialog();
        ReportInfo report = helpService.ReportInfo;
        if (helpService.ReplayData != null && report != null) {
            ReportDialog.SendReportRequestState state = new ReportDialog.SendReportRequestState();
            state.owner = this;
            state.session = Account.GetCurrent();
            new ReplayService().Send(new UpdateRequest(){Name = report.ReportId}).SetCallback(new CommandBase<UpdateRequest, ArmyListResponse>.Callback(state.OnSendReportResponse));
        } else {
            MessageBox2.ShowBriefly(TimeFormatter.Format(MessageFactory.LookupString(1648920259), new object[0]));
        }
    }
    /// <summary>
    /// Builds two vertical buttons, replay and send report, each with a Setup hook that grays it
    /// out.
    /// </summary>
    protected void _InitializeDialog(UnityEngine.Rect rect, GuildHelpService service) {
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        helpService = service;
        this.SetTitle(Localization.Get(MessageFactory.LookupString(1648944804)));
        System.Collections.Generic.List<ButtonDialog.ButtonEntry> entries;
        entries = new System.Collections.Generic.List<ButtonDialog.ButtonEntry>();
        entries.AddRange(new ButtonDialog.ButtonEntry[]{new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648945823), Clicked = new System.Action(this.OnReplayClick), Setup = new Callback<UnityEngine.GameObject>(this.SetupReplayButton)}, new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648945826), Clicked = new System.Action(OnSendReportClick), Setup = new Callback<UnityEngine.GameObject>(SetupSendReportButton)}});
        this.PlaceButtons(rect, CreateButtons(DialogObject, entries.ToArray()), 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.Vertical);
    }
    public static ReportDialog Create(UnityEngine.Rect rect, GuildHelpService service) {
        return Mineria.GUI.UIDialog.CreateDialog<ReportDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), rect, service);
    }
    /// <summary>
    /// Grayed when replay is disabled; OnReplayClick repeats the check and shows a message in that
    /// case.
    /// </summary>
    private void SetupReplayButton(UnityEngine.GameObject button) {
        MineriaExtensions.Grayscale(button, !helpService.IsReplayEnabled);
    }
    private void SetupSendReportButton(UnityEngine.GameObject button) {
        // Mirrors the null checks in OnSendReportClick.
        MineriaExtensions.Grayscale(button, helpService.ReportInfo == null || helpService.ReplayData == null);
    }
    private sealed partial class ReplayRequestState {
        internal Account session;
        internal ReportDialog owner;
        public ReplayRequestState() {
        }
    }
    private sealed partial class SendReportRequestState {
        internal Account session;
        internal ReportDialog owner;
        public SendReportRequestState() {
        }
    }
}
