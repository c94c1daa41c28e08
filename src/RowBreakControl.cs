using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A control of a grid dialog that can end a column: it takes a whole column to itself when it says so.
/// </summary>
public abstract class RowBreakControl : UIControl
{
    protected RowBreakControl(string prefab, GameObject parent) : base(prefab, parent)
    {
    }

    public abstract bool __nde5270e14ff04bda79d9d56d();
}
