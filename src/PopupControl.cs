using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// The guilds of the continent, one GuildListItem row each, as the server lists them (the player's own
/// guild only when includeOwnGuild); a tap on a row goes to the handler given to AddSelectedHandler, and marks that guild
/// the only one selected when the list is selectable.
/// </summary>
public sealed class PopupControl : UIControl
{
    private readonly bool selectable;
    private readonly bool includeOwnGuild;
    private readonly ObservableList<ContinentData> guilds = new ObservableList<ContinentData>();
    private VirtualizedListView listView;
    private Callback<GuildListItem> onSelected;

    public PopupControl(GameObject parent, bool selectable, bool includeOwnGuild) : base("Social/GuildList", parent)
    {
        this.selectable = selectable;
        this.includeOwnGuild = includeOwnGuild;
        listView = UIObject.GetChild<VirtualizedListView>("List");
        listView.Factory = new RowFactory(this);
        listView.Data = guilds;
        new GuildSyncMessage().Send(new AlphaRecord()).SetCallback(OnGuildsReceived);
    }

    public void AddSelectedHandler(Callback<GuildListItem> handler)
    {
        onSelected += handler;
    }

    private void OnGuildsReceived(BetaRecord reply, PropertyChange connection)
    {
        if (_isDisposed || !BaseResponse.SUCCESS(reply))
            return;
        GuildInfo own = PlayerState.Current.GuildInfo;
        foreach (ContinentData guild in reply.Targets)
            if (includeOwnGuild || own == null || own.gid != guild.gid)
                guilds.Add(guild);
    }

    private void OnItemSelected(GuildListItem item)
    {
        if (selectable)
            foreach (ContinentData guild in guilds)
                guild.IsSelected = guild == item.Data;
        if (onSelected != null)
            onSelected(item);
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref listView);
        base._DisposeInternal();
    }

    private sealed class RowFactory : IVirtualizedItemFactory
    {
        private readonly PopupControl owner;

        public RowFactory(PopupControl owner)
        {
            this.owner = owner;
        }

        public IVirtualizedListItem Create(GameObject container)
        {
            GuildListItem row = new GuildListItem(container);
            UIEventListener.Get(row.UIObject).onClick = go => owner.OnItemSelected(row);
            return row;
        }
    }
}
