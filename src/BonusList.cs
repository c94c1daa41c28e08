using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// A column of bonus rows (LabeledControl: the bonus's name, its value) under a widget that grows to
/// hold them; the ti handlers may restyle each row as it is filled.
/// </summary>
public sealed class BonusList : DisposableObject
{
    public delegate void ti(LabeledControl row, int value);

    private const int RowHeight = 40;
    private readonly UIWidget root;
    private readonly string rowPrefab;
    private readonly List<LabeledControl> rows = new List<LabeledControl>();
    private ti handlers;

    public BonusList(UIWidget root) : this(root, null)
    {
    }

    public BonusList(UIWidget root, string rowPrefab)
    {
        this.root = root;
        this.rowPrefab = rowPrefab;
    }

    public void fhz(ti handler)
    {
        handlers += handler;
    }

    public void fia(ti handler)
    {
        handlers -= handler;
    }

    public List<LabeledControl> fhz()
    {
        return rows;
    }

    public UIWidget oud()
    {
        return root;
    }

    /// <summary>Replaces the rows by one a bonus (id: value) and lays them out.</summary>
    public void fhz(Dictionary<int, int> bonuses)
    {
        Clear();
        foreach (KeyValuePair<int, int> bonus in bonuses)
        {
            LabeledControl row = oue();
            row.SetTarget(BonusCalculator.peh(bonus.Key));
            row.SetSubtitleText(row.GetTarget().Name);
            row.SetLabelText(bonus.Value.ToString());
            handlers?.Invoke(row, bonus.Value);
            rows.Add(row);
        }
        ouf();
    }

    /// <summary>A new row under the list, not yet in it.</summary>
    public LabeledControl oue()
    {
        return rowPrefab == null ? new LabeledControl(root.gameObject) : new LabeledControl(rowPrefab, root.gameObject);
    }

    /// <summary>Stacks the rows downward in order and fits the widget's height to them.</summary>
    public void ouf()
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
