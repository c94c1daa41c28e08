using System.Collections.Generic;
using Mineria.Data;
using UnityEngine;

/// <summary>
/// A titled panel of name and value rows, one row for each figure given; its height follows the rows.
/// </summary>
public sealed class ResourcePanel : DisposableObject
{
    const int RowHeight = 30;
    readonly UIWidget panel;
    readonly List<GameObject> rows = new List<GameObject>();

    public ResourcePanel(UIWidget panel)
    {
        this.panel = panel;
    }

    public UIWidget GetContainer()
    {
        return panel;
    }

    public void SetFigures(Dictionary<string, string> figures)
    {
        // Old rows are removed first, so each call replaces the list instead of adding to it.
        // Object.Destroy takes effect at the end of the frame.
        foreach (GameObject row in rows)
            Object.Destroy(row);
        rows.Clear();
        foreach (KeyValuePair<string, string> figure in figures)
        {
            GameObject row = new GameObject("Row" + rows.Count);
            row.transform.SetParent(panel.transform, false);
            // Row 0 sits at -30 and row 1 at -60, which leaves the top 30 for the title.
            row.transform.localPosition = new Vector3(0f, -RowHeight * (rows.Count + 1), 0f);
            new GameObject("Name", typeof(UILabel)).transform.SetParent(row.transform, false);
            new GameObject("Value", typeof(UILabel)).transform.SetParent(row.transform, false);
            row.GetChild<UILabel>("Name").text = figure.Key;
            row.GetChild<UILabel>("Value").text = figure.Value;
            rows.Add(row);
        }
        // The title row counts too: three figures give a height of 120, and an empty dictionary
        // gives 30.
        panel.height = RowHeight * (rows.Count + 1);
    }

    protected override void _DisposeInternal()
    {
        foreach (GameObject row in rows)
            Object.Destroy(row);
    }
}
