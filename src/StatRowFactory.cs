using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of a stats list: a StatRow's title, the player's value and the other player's; a row
/// without data (the list waiting for the reply) shows blank. A tap on a row goes to the handler given.
/// </summary>
public sealed class StatRowFactory : IVirtualizedItemFactory
{
    private readonly Callback<StatRow> onSelected;

    public StatRowFactory(Callback<StatRow> onSelected)
    {
        this.onSelected = onSelected;
    }

    public IVirtualizedListItem Create(GameObject container)
    {
        return new Row(container, onSelected);
    }

    private sealed class Row : ListRow
    {
        public Row(GameObject container, Callback<StatRow> onSelected) : base("List/StatRow", container)
        {
            UIEventListener.Get(UIObject).onClick = go => { if (onSelected != null && Data != null) onSelected((StatRow)Data); };
        }

        protected override void Show(object value)
        {
            StatRow row = value as StatRow;
            UIObject.GetChild<UILabel>("Title").text = row == null ? "" : row.Title;
            UIObject.GetChild<UILabel>("Value").text = row == null ? "" : row.Value.ToString();
            UIObject.GetChild<UILabel>("CompareValue").text = row == null ? "" : row.CompareValue.ToString();
        }
    }
}
