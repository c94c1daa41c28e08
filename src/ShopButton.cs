using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A button of a shop or shortcut grid: a title, an icon and a badge counting what is new behind it.
/// </summary>
public sealed class ShopButton : UIControl
{
    public readonly BadgeCounter Badge;

    public ShopButton(GameObject parent) : base("Button/Shop", parent)
    {
        Badge = new BadgeCounter(UIObject.GetChild("Badge"));
    }

    public void fbf(string title)
    {
        UIObject.GetChild<UILabel>("Title").text = title;
    }

    public void fbg(string icon)
    {
        UIObject.GetChild<UISprite>("Icon").spriteName = icon;
    }

    protected override void _DisposeInternal()
    {
        Badge.Dispose();
        base._DisposeInternal();
    }
}
