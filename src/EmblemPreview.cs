using UnityEngine;

/// <summary>
/// Shows a coat of arms: its "Shape" sprite tinted with its colour, and its "Symbol" sprite on top.
/// </summary>
public sealed class EmblemPreview
{
    private readonly GameObject root;

    public EmblemPreview(GameObject root)
    {
        this.root = root;
    }

    public void Show(CoatOfArms coatOfArms)
    {
        UISprite shape = root.GetChild<UISprite>("Shape");
        shape.spriteName = coatOfArms.Shape;
        shape.color = coatOfArms.Color;
        root.GetChild<UISprite>("Symbol").spriteName = coatOfArms.Symbol;
    }
}
