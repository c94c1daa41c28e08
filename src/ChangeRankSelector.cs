/// <summary>
/// Picks a guild rank among the ones given; OnDialogClosed learns the index first selected and the one
/// chosen (the same when the choice was left).
/// </summary>
public sealed class ChangeRankSelector
{
    public delegate void ClosedHandler(ChangeRankSelector selector, int selectedIndex, int chosenIndex);

    public event ClosedHandler OnDialogClosed;

    public static ChangeRankSelector Create(int[] ranks, int selectedIndex)
    {
        ChangeRankSelector selector = new ChangeRankSelector();
        string[] choices = System.Array.ConvertAll(ranks, rank => rank.ToString());
        SelectionDialog dialog = SelectionDialog.Show(Localization.Get("GUI_BTN_CHANGE_RANK"), choices, 240, 60, selectedIndex);
        dialog.OnDialogClosed += closed =>
        {
            if (selector.OnDialogClosed != null)
                selector.OnDialogClosed(selector, selectedIndex, dialog.SelectedIndex);
        };
        return selector;
    }
}
