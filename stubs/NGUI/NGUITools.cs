// Part of the stand-in for the NGUI kit: NGUITools and NGUIMath helpers.
using UnityEngine;

public static class NGUITools
{
    // Instantiates the prefab under the parent, at the parent's origin.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T FindInParents<T>(GameObject go) where T : Component => go != null ? go.GetComponentInParent<T>() : null;
}

public static class NGUIMath
{
    // The box around content's active widgets, in relativeTo's space.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
        Bounds b = new Bounds(relativeTo.InverseTransformPoint(widgets[0].worldCorners[0]), Vector3.zero);
        foreach (UIWidget w in widgets)
            foreach (Vector3 corner in w.worldCorners) b.Encapsulate(relativeTo.InverseTransformPoint(corner));
        return b;
    }
}
