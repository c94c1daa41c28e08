using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Repeats a held press: once held past Threshold seconds, Target gets a click every Interval
    /// seconds until released or Reset.
    /// </summary>
    public class PressAndHold : MonoBehaviour
    {
        public GameObject Target;
        public float Threshold = 0.5f;
        public float Interval = 0.1f;
        bool pressed;
        float sinceRepeat;

        /// <summary>Seconds the press has lasted.</summary>
        public float TimeElapsed { get; private set; }

        public bool IsHolding { get { return pressed && TimeElapsed >= Threshold; } }

        public void Reset()
        {
            pressed = false;
            TimeElapsed = 0f;
        }

        void OnPress(bool isPressed)
        {
            Reset();
            pressed = isPressed;
            sinceRepeat = 0f;
        }

        void Update()
        {
            if (!pressed)
                return;
            TimeElapsed += Time.deltaTime;
            sinceRepeat += Time.deltaTime;
            if (IsHolding && sinceRepeat >= Interval)
            {
                sinceRepeat = 0f;
                (Target ?? gameObject).SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
