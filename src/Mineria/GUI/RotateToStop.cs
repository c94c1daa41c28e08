using System;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Turns its object about z: at a speed that slows to a stop, or to a target angle over a time;
    /// tells each change and the stop.
    /// </summary>
    public class RotateToStop : MonoBehaviour
    {
        public event EventHandler OnRotationChanged;
        public event EventHandler OnRotateStopped;
        bool rotating, toTarget;
        float speed, deceleration, from, to, seconds, elapsed;

        /// <summary>Spins at the speed (degrees a second), slowing to a stop over the seconds.</summary>
        public void StartRotateWithSpeed(Vector3 speed, float seconds)
        {
            this.speed = speed.z;
            deceleration = speed.z / seconds;
            toTarget = false;
            rotating = true;
        }

        public void StartRotateWithTarget(Vector3 target, float seconds)
        {
            from = transform.localRotation.eulerAngles.z;
            to = from + MineriaExtensions.RegulateAngle(target.z - from);
            this.seconds = seconds;
            elapsed = 0f;
            toTarget = true;
            rotating = true;
        }

        public void StopRotate()
        {
            rotating = false;
        }

        void Update()
        {
            if (!rotating)
                return;
            float angle;
            bool done;
            if (toTarget)
            {
                elapsed += Time.deltaTime;
                done = elapsed >= seconds;
                angle = done ? to : Mathf.Lerp(from, to, elapsed / seconds);
            }
            else
            {
                angle = transform.localRotation.eulerAngles.z + speed * Time.deltaTime;
                float slower = speed - deceleration * Time.deltaTime;
                done = Mathf.Sign(slower) != Mathf.Sign(speed);
                speed = slower;
            }
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            if (OnRotationChanged != null)
                OnRotationChanged(this, EventArgs.Empty);
            if (done)
            {
                rotating = false;
                if (OnRotateStopped != null)
                    OnRotateStopped(this, EventArgs.Empty);
            }
        }
    }
}
