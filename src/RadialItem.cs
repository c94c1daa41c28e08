using Mineria.Data;
using UnityEngine;

/// <summary>
/// One item on the radial menu's ring: its icon stays upright as the ring turns, and lights up
/// while highlighted.
/// </summary>
public sealed class RadialItem : DisposableObject
{
    RadialMenuController.MenuItem item;

    public RadialItem(GameObject ring)
    {
        UIObject = PrefabUtils.AddPrefabChild("RadialItem", ring);
    }

    public GameObject UIObject { get; private set; }

    public RadialMenuController.MenuItem GetItem() { return item; }

    public void SetItem(RadialMenuController.MenuItem item)
    {
        this.item = item;
        UIObject.GetChild<UISprite>("Icon").spriteName = "Icon" + item;
    }

    /// <summary>Turns the item against the ring's angle so it stays upright.</summary>
    public void SetAngle(float ringAngle)
    {
        UIObject.transform.localRotation = Quaternion.Euler(0f, 0f, -ringAngle);
    }

    public void SetHighlighted(bool highlighted)
    {
        UIObject.GetChild("Highlight").SetActive(highlighted);
    }

    protected override void _DisposeInternal()
    {
        Object.Destroy(UIObject);
    }
}
