using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// The players of the player's continent, one row each, as the server lists them; a tap on a row goes to
/// the handler given to AddSelectedHandler, and marks that player the only one selected when the list is selectable.
/// </summary>
public sealed class ButtonControl : UIControl
{
    private readonly bool selectable;
    private readonly ObservableList<PlayerState> players = new ObservableList<PlayerState>();
    private VirtualizedListView listView;
    private Callback<ListItemContext> onSelected;

    public ButtonControl(GameObject parent, bool selectable) : base("Social/PlayerList", parent)
    {
        this.selectable = selectable;
        listView = UIObject.GetChild<VirtualizedListView>("List");
        listView.Factory = new ItemFactory(OnItemSelected);
        listView.Data = players;
        new ContinentInfoRequest().Send(new AlphaRecord { Key = PlayerState.Current.Continent.Code }).SetCallback(OnPlayersReceived);
    }

    public void AddSelectedHandler(Callback<ListItemContext> handler)
    {
        onSelected += handler;
    }

    private void OnPlayersReceived(BetaRecord reply, PropertyChange connection)
    {
        if (!_isDisposed && BaseResponse.SUCCESS(reply))
            players.AddRange(reply.Players);
    }

    private void OnItemSelected(ListItemContext item)
    {
        if (selectable)
            foreach (PlayerState player in players)
                player.IsSelected = player == item.Data;
        if (onSelected != null)
            onSelected(item);
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref listView);
        base._DisposeInternal();
    }
}
