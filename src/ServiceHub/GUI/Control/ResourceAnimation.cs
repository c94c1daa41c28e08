using UnityEngine;

namespace ServiceHub.GUI.Control
{
    /// <summary>
    /// A resource figure on a label that counts from the shown number to the new one; a limit other
    /// than the value is shown after a slash.
    /// </summary>
    public class ResourceAnimation : MonoBehaviour
    {
        long from, to, limit;
        float duration, elapsed;

        UILabel Label { get { return gameObject.GetComponent<UILabel>() ?? gameObject.AddComponent<UILabel>(); } }

        public void SetNumber(string text)
        {
            enabled = false;
            Label.text = text;
        }

        public void SetUnknownNumber()
        {
            SetNumber("?");
        }

        public void UpdateResource(long value, long limit, float seconds)
        {
            from = enabled ? Shown() : to;
            to = value;
            this.limit = limit;
            duration = seconds;
            elapsed = 0f;
            enabled = true;
            Show(duration > 0f ? from : to);
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            Show(Shown());
            if (elapsed >= duration)
                enabled = false;
        }

        long Shown()
        {
            return duration <= 0f || elapsed >= duration ? to : from + (long)((to - from) * (elapsed / duration));
        }

        void Show(long value)
        {
            Label.text = limit == to ? value.ToString("N0") : value.ToString("N0") + "/" + limit.ToString("N0");
        }
    }
}
