/*
 * Shows a modal list of text choices and records which one the user tapped. Show passes the prefab
 * path and its arguments to CreateDialog, and _InitializeDialog builds one row per choice under
 * the Choices object. Each row's click stores that row's index in SelectedIndex and closes the
 * dialog.
 */
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A title over a column of choices; tapping one selects it and closes the dialog, tapping beside them
/// closes it with the selection unchanged.
/// </summary>
public sealed class SelectionDialog : UIDialog
{
    public int SelectedIndex { get; private set; }

    public static SelectionDialog Show(string title, string[] choices, int width, int itemHeight, int selected)
    {
        return CreateDialog<SelectionDialog>(DialogHelper.GetRootObject(), "Dialog/Selection", title, choices, width, itemHeight, selected);
    }

    private void _InitializeDialog(string title, string[] choices, int width, int itemHeight, int selected)
    {
        _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
        SelectedIndex = selected;
        DialogObject.GetChild<UILabel>("Title").text = title;
        GameObject column = DialogObject.GetChild("Choices");
        for (int i = 0; i < choices.Length; i++)
        {
            GameObject choice = PrefabUtils.AddPrefabChild("Dialog/SelectionChoice", column);
            choice.SetWidgetSize(width, itemHeight);
            // Rows stack downward from the first. With itemHeight 40, row 2 sits at y = -80.
            choice.transform.localPosition = new Vector3(0f, -i * itemHeight, 0f);
            choice.GetChild<UILabel>("Label").text = choices[i];
            // A copy made on each pass, so every click handler keeps its own row's index instead
            // of the loop variable.
            int index = i;
            UIEventListener.Get(choice).onClick = go =>
            {
                SelectedIndex = index;
                CloseDialog();
            };
        }
    }
}
