using Mineria.GUI;
using ServiceHub.Model;

/// <summary>
/// Another player's profile: their stats beside the player's own (PlayerStatsControl).
/// </summary>
public sealed class ArenaMessageBuilder : UIDialog
{
    private LordInfo owner;
    private PlayerStatsControl stats;

    public LordInfo GetOwner()
    {
        return owner;
    }

    protected void _InitializeDialog(PlayerState player)
    {
        _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
        owner = LordInfo.FromUser(player);
        stats = new PlayerStatsControl(DialogObject, this);
    }

    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject(ref stats);
    }

    /// <summary>
    /// Opens the profile of that player inside the host's dialog, or on the UI root without one.
    /// </summary>
    public static ArenaMessageBuilder jbq(IHostingDialog host, PlayerState player)
    {
        return CreateDialog<ArenaMessageBuilder>(host == null ? DialogHelper.GetRootObject() : host.Dialog.DialogObject, "Dialog/PlayerProfile", player);
    }
}
