// Part of the stand-in for the NGUI kit: the root, panels with their clip region, scroll views and grids.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;

    public int depth;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }

    // The clip region moved by the clip offset; an unclipped panel sees the whole screen.
    internal Vector4 finalClipRegion => baseClipRegion.z > 0f && baseClipRegion.w > 0f
        ? new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w)
        : new Vector4(clipOffset.x, clipOffset.y, Screen.width, Screen.height);

    public float width => finalClipRegion.z;
    public float height => finalClipRegion.w;

    public override Vector3[] worldCorners
    {
        get
        {
            Vector4 c = finalClipRegion;
            float x0 = c.x - c.z * 0.5f, y0 = c.y - c.w * 0.5f, x1 = x0 + c.z, y1 = y0 + c.w;
            return new[]
            {
                transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0, y1)),
                transform.TransformPoint(new Vector3(x1, y1)), transform.TransformPoint(new Vector3(x1, y0)),
            };
        }
    }

    // How far content spanning min..max (in the panel's space) must move to stay inside the clip region.
    internal Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 c = finalClipRegion;
        Vector2 areaMin = new Vector2(c.x - c.z * 0.5f, c.y - c.w * 0.5f), areaMax = new Vector2(c.x + c.z * 0.5f, c.y + c.w * 0.5f);
        Vector2 size = max - min, area = areaMax - areaMin, offset = Vector2.zero;
        if (size.x > area.x) { areaMin.x -= size.x - area.x; areaMax.x += size.x - area.x; }
        if (size.y > area.y) { areaMin.y -= size.y - area.y; areaMax.y += size.y - area.y; }
        if (min.x < areaMin.x) offset.x += areaMin.x - min.x;
        if (max.x > areaMax.x) offset.x -= max.x - areaMax.x;
        if (min.y < areaMin.y) offset.y += areaMin.y - min.y;
        if (max.y > areaMax.y) offset.y -= max.y - areaMax.y;
        return offset;
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;

    /// <summary>The legacy drag scale: how much of a drag moves the view on each axis.</summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);

    public UIPanel panel => GetComponent<UIPanel>();

    bool canMoveHorizontally => movement != Movement.Vertical;
    bool canMoveVertically => movement != Movement.Horizontal;

    // The content's widgets, relative to the scroll view.
    Bounds bounds => NGUIMath.CalculateRelativeWidgetBounds(transform, transform);

    // Moves the content; the clip region moves back the same amount so the view stays in place.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    // Brings the content's top-left corner to the view's top-left corner.
    public void ResetPosition()
    {
        Bounds b = bounds;
        UIPanel p = panel;
        if (p == null || b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 c = p.finalClipRegion;
        Vector3 offset = new Vector3(c.x - (b.min.x + c.z * 0.5f), c.y - (b.max.y - c.w * 0.5f));
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        MoveRelative(offset);
    }

    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null) return false;
        Bounds b = bounds;
        Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
        if (!canMoveHorizontally) constraint.x = 0f;
        if (!canMoveVertically) constraint.y = 0f;
        if (constraint.sqrMagnitude <= 0.1f) return false;
        MoveRelative(constraint);
        return true;
    }

    // A finished drag: the content follows the touch along the allowed axes, then springs back inside the view.
    internal void Drag(Vector2 delta)
    {
        MoveRelative(new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f));
        RestrictWithinBounds(true);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (enabled && scrollView != null) scrollView.Drag(delta);
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    // Lays the active children out in rows from the top left, in child order.
    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            i++;
        }
    }
}
