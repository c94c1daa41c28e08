// Part of the stand-in for the NGUI kit: rectangles, widgets, labels and sprites (they keep what they show; nothing is drawn).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    public abstract Vector3[] worldCorners { get; }

    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        leftAnchor.Set(left, leftOffset);
        rightAnchor.Set(right, rightOffset);
        bottomAnchor.Set(bottom, bottomOffset);
        topAnchor.Set(top, topOffset);
    }

    public void ResetAndUpdateAnchors() => OnAnchor();

    protected virtual void Update() => OnAnchor();

    // Places the rectangle's edges on its anchor targets' edges (in the parent's space).
    protected virtual void OnAnchor() { }

    // The target's left, bottom, right and top edges in this object's parent space; a target without a UIRect is a point.
    protected Vector4 TargetSides(Transform target)
    {
        UIRect rect = target.GetComponent<UIRect>();
        Vector3 min = rect != null ? rect.worldCorners[0] : target.position, max = rect != null ? rect.worldCorners[2] : target.position;
        Transform parent = transform.parent;
        if (parent != null) { min = parent.InverseTransformPoint(min); max = parent.InverseTransformPoint(max); }
        return new Vector4(min.x, min.y, max.x, max.y);
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int width = 100;
    public int height = 100;
    public int depth;

    public override float alpha { get => color.a; set => color.a = value; }

    Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f);
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 o = pivotOffset;
            float x0 = -o.x * width, y0 = -o.y * height, x1 = x0 + width, y1 = y0 + height;
            return new[]
            {
                transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0, y1)),
                transform.TransformPoint(new Vector3(x1, y1)), transform.TransformPoint(new Vector3(x1, y0)),
            };
        }
    }

    protected override void OnAnchor()
    {
        if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null) return;
        Vector2 o = pivotOffset;
        Vector3 pos = transform.localPosition;
        float left = pos.x - o.x * width, bottom = pos.y - o.y * height, right = left + width, top = bottom + height;
        if (leftAnchor.target != null) { Vector4 s = TargetSides(leftAnchor.target); left = Mathf.Lerp(s.x, s.z, leftAnchor.relative) + leftAnchor.absolute; }
        if (rightAnchor.target != null) { Vector4 s = TargetSides(rightAnchor.target); right = Mathf.Lerp(s.x, s.z, rightAnchor.relative) + rightAnchor.absolute; }
        if (bottomAnchor.target != null) { Vector4 s = TargetSides(bottomAnchor.target); bottom = Mathf.Lerp(s.y, s.w, bottomAnchor.relative) + bottomAnchor.absolute; }
        if (topAnchor.target != null) { Vector4 s = TargetSides(topAnchor.target); top = Mathf.Lerp(s.y, s.w, topAnchor.relative) + topAnchor.absolute; }
        width = Mathf.RoundToInt(right - left);
        height = Mathf.RoundToInt(top - bottom);
        transform.localPosition = new Vector3(left + o.x * width, bottom + o.y * height, pos.z);
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
    public Vector2 effectDistance = Vector2.one;

    // Measured as if every character were half the font size wide, wrapped at the widget's width.
    public Vector2 printedSize
    {
        get
        {
            // The width is estimated from the character count alone, unlike NGUI, which measures
            // the text with the label's font.
            float charWidth = fontSize * 0.5f, widest = 0f;
            int perLine = Mathf.Max(1, (int)(width / charWidth)), lines = 0;
            foreach (string line in (text ?? "").Split('\n'))
            {
                lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
                widest = Mathf.Max(widest, Mathf.Min(line.Length, perLine) * charWidth);
            }
            return new Vector2(widest, lines * fontSize);
        }
    }
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}
