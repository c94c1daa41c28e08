using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// A column of bonus rows (LabeledControl: the bonus's name, its value) under a widget that grows to
/// hold them; the RowFilledHandler handlers may restyle each row as it is filled.
/// </summary>
public sealed class BonusList : DisposableObject
{
    public delegate void RowFilledHandler(LabeledControl row, int value);

    private const int RowHeight = 40;
    private readonly UIWidget root;
    private readonly string rowPrefab;
    private readonly List<LabeledControl> rows = new List<LabeledControl>();
    private RowFilledHandler handlers;

    public BonusList(UIWidget root) : this(root, null)
    {
    }

    public BonusList(UIWidget root, string rowPrefab)
    {
        this.root = root;
        this.rowPrefab = rowPrefab;
    }

    public void AddRowHandler(RowFilledHandler handler)
    {
        handlers += handler;
    }

    public void RemoveRowHandler(RowFilledHandler handler)
    {
        handlers -= handler;
    }

    public List<LabeledControl> GetRows()
    {
        return rows;
    }

    public UIWidget GetRoot()
    {
        return root;
    }

    /// <summary>Replaces the rows by one a bonus (id: value) and lays them out.</summary>
    public void SetBonuses(Dictionary<int, int> bonuses)
    {
        Clear();
        foreach (KeyValuePair<int, int> bonus in bonuses)
        {
            LabeledControl row = CreateRow();
            row.SetTarget(BonusCalculator.FindById(bonus.Key));
            row.SetSubtitleText(row.GetTarget().Name);
            row.SetLabelText(bonus.Value.ToString());
            handlers?.Invoke(row, bonus.Value);
            rows.Add(row);
        }
        LayoutRows();
    }

    /// <summary>A new row under the list, not yet in it.</summary>
    public LabeledControl CreateRow()
    {
        return rowPrefab == null ? new LabeledControl(root.gameObject) : new LabeledControl(rowPrefab, root.gameObject);
    }

    /// <summary>Stacks the rows downward in order and fits the widget's height to them.</summary>
    public void LayoutRows()
    {
        for (int i = 0; i < rows.Count; i++)
            rows[i].UIObject.transform.localPosition = new UnityEngine.Vector3(0f, -i * RowHeight, 0f);
        root.height = rows.Count * RowHeight;
    }

    private void Clear()
    {
        foreach (LabeledControl row in rows)
            row.Dispose();
        rows.Clear();
    }

    protected override void _DisposeInternal()
    {
        Clear();
        handlers = null;
    }
}
