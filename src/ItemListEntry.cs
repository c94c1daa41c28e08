/*
 * List row that shows a PlayerRecord's localized title and description, uses its Owner as the icon
 * prefab, and opens ItemInspector for the record when clicked. The child widgets are found once,
 * in the constructor, by paths of looked-up names.
 */
using Mineria.GUI;
using UnityEngine;

public sealed class ItemListEntry : VirtualizedListItemBase
{
    private UILabel _titleLabel;
    private UILabel _descriptionLabel;
    private UIPrefabLoader _iconLoader;

    public ItemListEntry(GameObject uiObject) : base(MessageFactory.LookupString(1648926103), uiObject)
    {
        _titleLabel = MineriaExtensions.GetChild<UILabel>(UIObject, new object[] { MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648912409) });
        _descriptionLabel = MineriaExtensions.GetChild<UILabel>(UIObject, new object[] { MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648892232) });
        _iconLoader = MineriaExtensions.GetChild<UIPrefabLoader>(UIObject, new object[] { MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648891477) });
        // The click target sits under a different branch of the row than the three display
        // widgets.
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(UIObject, new object[] { MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648897804) })).onClick = new UIEventListener.VoidDelegate(OnInspectClicked);
    }

    protected override void _UpdateButton()
    {
    }

    protected override void _UpdateItem()
    {
        // A row bound to anything other than a PlayerRecord keeps its previous text and icon.
        PlayerRecord record = Data as PlayerRecord;
        if (record != null)
        {
            _titleLabel.text = Localization.Get(record.Title);
            _descriptionLabel.text = Localization.Get(record.Description);
            _iconLoader.Prefab = record.Owner;
        }
    }

    private void OnInspectClicked(GameObject sender)
    {
        // Data that is not a PlayerRecord reaches the inspector as null.
        ItemInspector.Show(Data as PlayerRecord);
    }
}
