using System;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A small dialog of a title and a column of buttons, placed beside the screen rectangle it was opened from.
/// </summary>
public class ButtonDialog : UIDialog
{
    /// <summary>
    /// Where the column goes: left of, above or below the rectangle, at the top centre of the screen, or
    /// (the others) right of it.
    /// </summary>
    public enum ButtonLayout { Default, Vertical, Left, Above, Below, TopCenter, lpo }

    /// <summary>
    /// A button: its label's text key (TextKey), what a click does (Clicked) and what sets up the new button (Setup).
    /// </summary>
    public sealed class ButtonEntry
    {
        public string TextKey;
        public Action Clicked;
        public Callback<GameObject> Setup;
    }

    /// <summary>
    /// Sets the title.
    /// </summary>
    protected void SetTitle(string title)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
    }

    protected string GetTitle()
    {
        return DialogObject.GetChild<UILabel>("Title").text;
    }

    /// <summary>
    /// Makes one button per entry under the dialog's "Buttons" object.
    /// </summary>
    public static UIWidget[] CreateButtons(GameObject dialogObject, ButtonEntry[] entries)
    {
        GameObject column = dialogObject.GetChild("Buttons");
        UIWidget[] buttons = new UIWidget[entries.Length];
        for (int i = 0; i < entries.Length; i++)
        {
            ButtonEntry entry = entries[i];
            GameObject button = PrefabUtils.AddPrefabChild("Dialog/Button", column);
            button.GetChild<UILabel>("Label").text = Localization.Get(entry.TextKey);
            UIEventListener.Get(button).onClick = go => { if (entry.Clicked != null) entry.Clicked(); };
            if (entry.Setup != null)
                entry.Setup(button);
            buttons[i] = button.GetComponent<UIWidget>();
        }
        return buttons;
    }

    /// <summary>
    /// Stacks the active buttons top down, spacing apart inside a frame of padding, and puts the frame a
    /// gap away from the anchor (a screen rectangle) as the layout says, inside the screen. Returns the
    /// frame's screen rectangle.
    /// </summary>
    protected Rect PlaceButtons(Rect anchor, UIWidget[] buttons, float paddingX, float paddingY, float gap, float spacing, ButtonLayout layout)
    {
        float width = 0f, height = -spacing;
        foreach (UIWidget button in buttons)
            if (button.gameObject.activeSelf)
            {
                width = Mathf.Max(width, button.width);
                height += button.height + spacing;
            }
        width += 2f * paddingX;
        height = Mathf.Max(height, 0f) + 2f * paddingY;
        Vector2 center = anchor.center;
        switch (layout)
        {
            case ButtonLayout.Left: center.x = anchor.xMin - gap - width / 2f; break;
            case ButtonLayout.Above: center.y = anchor.yMax + gap + height / 2f; break;
            case ButtonLayout.Below: center.y = anchor.yMin - gap - height / 2f; break;
            case ButtonLayout.TopCenter: center = new Vector2(Screen.width / 2f, Screen.height - gap - height / 2f); break;
            default: center.x = anchor.xMax + gap + width / 2f; break;
        }
        center.x = Mathf.Clamp(center.x, width / 2f, Mathf.Max(width / 2f, Screen.width - width / 2f));
        center.y = Mathf.Clamp(center.y, height / 2f, Mathf.Max(height / 2f, Screen.height - height / 2f));
        DialogObject.transform.localPosition = new Vector3(center.x - Screen.width / 2f, center.y - Screen.height / 2f, 0f);
        float top = height / 2f - paddingY;
        foreach (UIWidget button in buttons)
            if (button.gameObject.activeSelf)
            {
                button.transform.localPosition = new Vector3(0f, top - button.height / 2f, 0f);
                top -= button.height + spacing;
            }
        return new Rect(center.x - width / 2f, center.y - height / 2f, width, height);
    }
}
