using Mineria.GUI;
using UnityEngine;

/// <summary>
/// One row of a cost list: an icon (GetIcon) and a text (SetText), the text red while the requirement is unmet (SetMet).
/// </summary>
public sealed class CostRow : UIControl
{
    public CostRow(GameObject parent) : base("CostRow", parent)
    {
    }

    public void SetText(string text)
    {
        UIObject.GetChild<UILabel>("Label").text = text;
    }

    public void SetMet(bool met)
    {
        UIObject.GetChild<UILabel>("Label").color = met ? Color.white : Color.red;
    }

    public UISprite GetIcon()
    {
        return UIObject.GetChild<UISprite>("Icon");
    }
}
