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

    private sealed class Row : UIControl, IVirtualizedListItem
    {
        private object data;

        public Row(GameObject container) : base("List/SubscriptionRow", container)
        {
        }

        public UIWidget Item
        {
            get { return UIObject.GetComponent<UIWidget>(); }
        }

        public object Data
        {
            get { return data; }
            set
            {
                data = value;
                PlayerRecord record = (PlayerRecord)value;
                UIObject.GetChild<UILabel>("Title").text = record.Title;
                UIObject.GetChild<UILabel>("Owner").text = record.Owner;
                UIObject.GetChild<UILabel>("Level").text = record.Level.ToString();
            }
        }

        public int Index { get; set; }

        public int Total { get; set; }
    }
}
