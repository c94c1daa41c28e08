using Mineria.GUI;

/// <summary>
/// The tournament of the player's faction on the player's continent: the time left of its signup while
/// that is open, else of its fights.
/// </summary>
public sealed class ArenaInfoDialog : UIDialog
{
    private void _InitializeDialog()
    {
        _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
        Arena arena = PlayerState.Current.CurrentContinent.Arena;
        int faction = PlayerState.Current.Faction;
        double left = arena.IsTournamentSignupOpen(faction) ? arena.GetTournamentSignupTimeLeft(faction) : arena.GetTournamentTimeLeft(faction);
        DialogObject.GetChild<UILabel>("Time").text = TimeFormatter.FormatDuration((float)left);
    }

    public static ArenaInfoDialog Show()
    {
        return CreateDialog<ArenaInfoDialog>(DialogHelper.GetRootObject(), "Arena/ArenaInfoDialog");
    }
}
