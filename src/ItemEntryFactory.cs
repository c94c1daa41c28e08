using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of CellDetailDialog's items tab: an item's title and count.
/// </summary>
public sealed class ItemEntryFactory : IVirtualizedItemFactory
{
    public IVirtualizedListItem Create(GameObject container)
    {
        return new Row(container);
    }

    private sealed class Row : ListRow
    {
        public Row(GameObject container) : base("List/ItemRow", container)
        {
        }

        protected override void Show(object value)
        {
            ItemData item = (ItemData)value;
            UIObject.GetChild<UILabel>("Title").text = Localization.Get(item.TitleKey);
            UIObject.GetChild<UILabel>("Count").text = item.Count.ToString();
        }
    }
}
