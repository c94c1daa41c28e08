using UnityEngine;

namespace ServiceHub.GUI.Control
{
    /// <summary>
    /// A caption and a figure that rise from one point to another over a building, then vanish.
    /// </summary>
    public sealed class FloatingText : MonoBehaviour
    {
        Vector3 from, to;
        float seconds, elapsed;

        public static FloatingText Show(string captionKey, string text, Transform parent, Vector3 from, Vector3 to, Vector3 rotation, Vector3 scale, float seconds)
        {
            GameObject label = new GameObject("FloatingText", typeof(UILabel));
            label.transform.SetParent(parent, false);
            label.transform.localPosition = from;
            label.transform.localRotation = Quaternion.Euler(rotation);
            label.transform.localScale = scale;
            // The caption is localized and the figure appended after one space.
            label.GetComponent<UILabel>().text = Localization.Get(captionKey) + " " + text;
            FloatingText floating = label.AddComponent<FloatingText>();
            floating.from = from;
            floating.to = to;
            floating.seconds = seconds;
            return floating;
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            // Lerp clamps its fraction to 0..1, so a frame that overshoots lands exactly on the
            // end point. A time span of 0 puts the text at the end point and destroys it on its
            // first frame.
            transform.localPosition = Vector3.Lerp(from, to, elapsed / seconds);
            if (elapsed >= seconds)
                Destroy(gameObject);
        }
    }
}
