using System;
using Mineria.Data;
using UnityEngine;

/// <summary>
/// A button in the city's 3D view; a click raises OnClick. Its depth puts it over the widgets below.
/// </summary>
public sealed class UI3DButton : DisposableObject
{
    readonly GameObject button;
    public event EventHandler OnClick;

    public UI3DButton(GameObject button, int depth)
    {
        this.button = button;
        (button.GetComponent<UIWidget>() ?? button.AddComponent<UIWidget>()).depth = depth;
        UIEventListener.Get(button).onClick = sender =>
        {
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        };
    }

    protected override void _DisposeInternal()
    {
        UIEventListener.Get(button).onClick = null;
        OnClick = null;
    }
}
