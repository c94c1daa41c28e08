using System.Linq;
using UnityEngine;

/// <summary>
/// Draw order of objects added to the UI.
/// </summary>
public static class DepthSorter
{
    /// <summary>
    /// Puts the object's panels, in their order, just above the panel the object sits in. Anchors that are
    /// not followed every frame are placed now, as the object has just been enabled.
    /// </summary>
    /// <summary>Puts the object's panels above its parent's now, and places its anchors.</summary>
    public static void ForceUpdateUI(GameObject go)
    {
        UpdateDepths(go, UIRect.AnchorUpdate.OnEnable);
    }

    public static void UpdateDepths(GameObject go, UIRect.AnchorUpdate anchorUpdate = UIRect.AnchorUpdate.OnUpdate)
    {
        Transform parent = go.transform.parent;
        UIPanel parentPanel = parent == null ? null : NGUITools.FindInParents<UIPanel>(parent.gameObject);
        int depth = parentPanel == null ? 0 : parentPanel.depth;
        foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true).OrderBy(p => p.depth).ToArray())
            panel.depth = ++depth;
        if (anchorUpdate != UIRect.AnchorUpdate.OnUpdate)
            foreach (UIRect rect in go.GetComponentsInChildren<UIRect>(true))
                rect.ResetAndUpdateAnchors();
    }
}
