using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A light-dismiss dialog over the bottom half of the screen holding a grid of controls.
/// </summary>
public abstract class GridDialog : UIDialog
{
    protected GameObject GetContentRoot()
    {
        return DialogObject.GetChild("Content");
    }

    /// <summary>
    /// Places the controls in rows of as many cells (cellWidth by cellHeight, gap apart) as fit in
    /// width, from top down and left offset left, centred.
    /// </summary>
    protected void ArrangeControls(UIControl[] controls, int cellWidth, int cellHeight, int gap, int top, int left, int width)
    {
        int columns = Mathf.Max(1, (width + gap) / (cellWidth + gap));
        int rowWidth = Mathf.Min(columns, controls.Length) * (cellWidth + gap) - gap;
        for (int i = 0; i < controls.Length; i++)
            controls[i].UIObject.transform.localPosition = new Vector3(left - rowWidth / 2 + cellWidth / 2 + i % columns * (cellWidth + gap), -top - i / columns * (cellHeight + gap), 0f);
    }
}
