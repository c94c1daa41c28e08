using UnityEngine;

/// <summary>
/// An arrow beside a scroll view (its sibling) that shows while the content reaches past the view's right
/// edge by more than Threshold of the view's width.
/// </summary>
public sealed class ScrollViewArrow : MonoBehaviour
{
    public float Threshold;

    public void UpdateArrowState()
    {
        UIScrollView scroll = transform.parent.GetComponentInChildren<UIScrollView>();
        Bounds content = NGUIMath.CalculateRelativeWidgetBounds(scroll.transform, scroll.transform);
        float width = scroll.panel.width;
        gameObject.SetActive(content.max.x - width / 2f > Threshold * width);
    }
}
