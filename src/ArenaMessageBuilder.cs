using Mineria.GUI;
using ServiceHub.Model;

/// <summary>
/// A lord's profile: their row (LordEntryView) and their stats beside the player's own (PlayerStatsControl).
/// </summary>
public sealed class ArenaMessageBuilder : UIDialog
{
    public const string Prefab = "Dialog/PlayerProfile";
    private LordInfo owner;
    private PlayerStatsControl stats;

    public LordInfo GetOwner()
    {
        return owner;
    }

    protected void _InitializeDialog(LordInfo lord)
    {
        _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
        owner = lord;
        new LordEntryView(DialogObject.GetChild("Lord")).SetLord(lord);
        stats = new PlayerStatsControl(DialogObject, this);
    }

    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject(ref stats);
    }

    /// <summary>
    /// Opens the profile of that player inside the host's dialog, or on the UI root without one.
    /// </summary>
    public static ArenaMessageBuilder Open(IHostingDialog host, PlayerState player)
    {
        return CreateDialog<ArenaMessageBuilder>(host == null ? DialogHelper.GetRootObject() : host.Dialog.DialogObject, Prefab, LordInfo.FromUser(player));
    }
}
