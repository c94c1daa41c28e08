using UnityEngine;

namespace ServiceHub.View
{
    /// <summary>
    /// Turns its object about the vertical axis toward Rotation (degrees), a little each frame.
    /// </summary>
    public sealed class SmoothRotate : MonoBehaviour
    {
        public float Rotation;

        private void Update()
        {
            Vector3 angles = transform.localEulerAngles;
            angles.y = Mathf.Lerp(angles.y, Rotation, 0.2f);
            transform.localEulerAngles = angles;
        }
    }
}
