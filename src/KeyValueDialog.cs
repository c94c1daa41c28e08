/*
 * Shows one text input for each entry of a string dictionary and writes the edited values back
 * into the dictionary given to _InitializeDialog when the dialog closes.
 */
using Mineria.GUI;
using System.Collections.Generic;
using UnityEngine;

public class KeyValueDialog : UIDialog
{
    private Dictionary<string, string> values;

    private List<TextInputControl> inputs;

    public KeyValueDialog()
    {
    }

    protected void _InitializeDialog(Dictionary<string, string> versions)
    {
        this._backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
        this.values = versions;
        this.inputs = new List<TextInputControl>();
        // Rows start at y = -100 and each one sits 120 lower, so three keys go at -100, -220 and
        // -340 and the container height becomes 3 * 120 + 80 = 440.
        int y = -100;
        UIWidget child = DialogObject.GetChild<UIWidget>(MessageFactory.LookupString(1648945608));
        foreach (string text in this.values.Keys)
        {
            TextInputControl item = new TextInputControl(child.gameObject);
            item.SetText(text);
            item.SetValue(this.values[text]);
            item.UIObject.transform.localPosition = new UnityEngine.Vector3(160f, y, 0f);
            this.inputs.Add(item);
            y -= 120;
        }
        child.height = ((this.inputs.Count * 120) + 80);
    }

    protected override void _BeforeCloseDialog()
    {
        foreach (TextInputControl current in this.inputs)
        {
            // The input's current text is used as the key, so a changed key adds a new entry and
            // leaves the old one in place.
            this.values[current.GetText()] = current.GetValue();
            current.Dispose();
        }
        base._BeforeCloseDialog();
    }

    public static KeyValueDialog Show(Dictionary<string, string> values)
    {
        return UIDialog.CreateDialog<KeyValueDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648932590), values);
    }
}
