using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A tooltip of a title and a text, put beside the screen rectangle it was opened from.
/// </summary>
public abstract class ItemDialogBase : UIDialog
{
    protected void ShowTooltip(Rect area, string title, string content)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
        DialogObject.GetChild<UILabel>("Content").text = content;
        DialogObject.transform.localPosition = new Vector3(area.center.x - Screen.width / 2f, area.center.y - Screen.height / 2f, 0f);
    }
}
