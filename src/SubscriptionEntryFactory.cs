using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of CellDetailDialog's subscriptions tab: a followed player's title, owner and level.
/// </summary>
public sealed class SubscriptionEntryFactory : IVirtualizedItemFactory
{
    public IVirtualizedListItem Create(GameObject container)
    {
        return new Row(container);
    }

    private sealed class Row : ListRow
    {
        public Row(GameObject container) : base("List/SubscriptionRow", container)
        {
        }

        protected override void Show(object value)
        {
            PlayerRecord record = (PlayerRecord)value;
            UIObject.GetChild<UILabel>("Title").text = record.Title;
            UIObject.GetChild<UILabel>("Owner").text = record.Owner;
            UIObject.GetChild<UILabel>("Level").text = record.Level.ToString();
        }
    }
}
