using Mineria.GUI;
using UnityEngine;

/// <summary>
/// One row of a cost list: an icon (owl) and a text (glt), the text red while the requirement is unmet (glu).
/// </summary>
public sealed class CostRow : UIControl
{
    public CostRow(GameObject parent) : base("CostRow", parent)
    {
    }

    public void glt(string text)
    {
        UIObject.GetChild<UILabel>("Label").text = text;
    }

    public void glu(bool met)
    {
        UIObject.GetChild<UILabel>("Label").color = met ? Color.white : Color.red;
    }

    public UISprite owl()
    {
        return UIObject.GetChild<UISprite>("Icon");
    }
}
