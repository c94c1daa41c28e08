using System;
using UnityEngine;

/// <summary>
/// Moves its object (in its parent's space) to a point, arriving at a time of ServerClock.GetSecondsSinceStart, a
/// step each frame; OnArrival is raised when it gets there.
/// </summary>
public sealed class MoveTowards : MonoBehaviour
{
    private Vector3 target;
    private float arrival;

    public event Action OnArrival;

    public void MoveTo(Vector3 target, float arrivalTime)
    {
        this.target = target;
        arrival = arrivalTime;
        enabled = true;
    }

    private void Update()
    {
        float left = arrival - ServerClock.GetSecondsSinceStart();
        Vector3 from = transform.localPosition;
        transform.localPosition = left <= Time.deltaTime ? target : from + (target - from) * (Time.deltaTime / left);
        if (transform.localPosition == target)
        {
            enabled = false;
            if (OnArrival != null)
                OnArrival();
        }
    }
}
